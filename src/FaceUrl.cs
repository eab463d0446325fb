/*
 * Immutable record holding a Url string alongside Base, Region and Pid strings.
 */
namespace EnDecrypt.Core;

public record FaceUrl(string Url, string Base, string Region, string Pid);
