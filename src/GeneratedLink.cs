/*
 * Immutable record bundling a URL with JSON text, ciphertext and an Algorithm value.
 */
namespace EnDecrypt.Core;

public record GeneratedLink(string Url, string Json, string Ciphertext, Algorithm Algorithm);
