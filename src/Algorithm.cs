/*
 * Names the cipher modes that Crypto and FaceBuilder.Generate take.
 */
namespace EnDecrypt.Core;

public enum Algorithm { ECB, CBC, GCM }
