/*
 * Converts text to AES ciphertext and back, with the 256-bit key taken from the SHA-256 hash of
 * the API key. GCM produces lowercase hex, while ECB and CBC produce Base64 of PKCS7-padded
 * blocks. Decrypt first lifts the value out of a pasted URL with ExtractEncrypted, then removes
 * one layer of percent-encoding with DecodeOnce. ConvertText chooses the direction and can
 * percent-encode the encrypted result.
 */
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace EnDecrypt.Core;

public static class Crypto
{
    /// <summary>
    /// Strict UTF-8 with no byte-order mark, so decrypted bytes that are not valid UTF-8 throw
    /// instead of becoming replacement characters.
    /// </summary>
    private static readonly UTF8Encoding Utf8 = new(false, true);

    public static string Encrypt(string text, string key, Algorithm algorithm) =>
        EncryptWithNonce(text, key, algorithm, null);

    internal static string EncryptWithNonce(string text, string key, Algorithm algorithm, byte[]? fixedNonce)
    {
        RequireKey(key);
        var secret = SHA256.HashData(Utf8.GetBytes(key));
        var source = Utf8.GetBytes(text);
        if (algorithm == Algorithm.GCM)
        {
            var nonce = fixedNonce ?? RandomNumberGenerator.GetBytes(12);
            var cipher = new byte[source.Length]; var tag = new byte[16];
            using var gcm = new AesGcm(secret, 16); gcm.Encrypt(nonce, source, cipher, tag);
            // The layout is a 12-byte nonce, then ciphertext as long as the plaintext, then a
            // 16-byte tag; a 5-byte text gives 33 bytes, or 66 hex characters.
            return Convert.ToHexString([.. nonce, .. cipher, .. tag]).ToLowerInvariant();
        }
        using var aes = Aes.Create(); aes.Key = secret;
        var encrypted = algorithm == Algorithm.ECB ? aes.EncryptEcb(source, PaddingMode.PKCS7) : aes.EncryptCbc(source, new byte[16], PaddingMode.PKCS7);
        return Convert.ToBase64String(encrypted);
    }

    public static string Decrypt(string input, string key, Algorithm algorithm)
    {
        RequireKey(key);
        var raw = DecodeOnce(ExtractEncrypted(input).Trim());
        var secret = SHA256.HashData(Utf8.GetBytes(key));
        if (algorithm == Algorithm.GCM)
        {
            // 56 hex characters are 28 bytes, the nonce plus the tag, so empty plaintext is the
            // shortest accepted input.
            if (!Regex.IsMatch(raw, @"\A[0-9a-fA-F]+\z") || raw.Length % 2 != 0 || raw.Length < 56) throw new FormatException("Enter valid GCM hex (nonce + ciphertext + tag).");
            var bytes = Convert.FromHexString(raw);
            var plain = new byte[bytes.Length - 28];
            using var gcm = new AesGcm(secret, 16); gcm.Decrypt(bytes.AsSpan(0, 12), bytes[12..^16], bytes[^16..], plain);
            return Utf8.GetString(plain);
        }
        // Whitespace is stripped after URL decoding, so line breaks in pasted Base64 are accepted.
        raw = string.Concat(raw.Where(c => !char.IsWhiteSpace(c)));
        var encrypted = Convert.FromBase64String(raw);
        if (encrypted.Length == 0 || encrypted.Length % 16 != 0) throw new FormatException("Enter valid Base64 ciphertext.");
        using var aes = Aes.Create(); aes.Key = secret;
        var clear = algorithm == Algorithm.ECB ? aes.DecryptEcb(encrypted, PaddingMode.PKCS7) : aes.DecryptCbc(encrypted, new byte[16], PaddingMode.PKCS7);
        return Utf8.GetString(clear);
    }

    public static void RequireKey(string key) { if (string.IsNullOrWhiteSpace(key)) throw new ArgumentException("API KEY is required."); }

    public static string ExtractEncrypted(string raw)
    {
        // A value with neither marker is returned untrimmed, and Decrypt trims it.
        var trimmed = raw.Trim(); if (trimmed.Length == 0) throw new FormatException("Enter the encrypted value to decrypt."); if (!trimmed.Contains("encrypted=") && !trimmed.Contains("://")) return raw;
        var noFragment = trimmed.Split('#')[0]; var query = noFragment.IndexOf('?'); if (query >= 0) noFragment = noFragment[(query + 1)..];
        var parameters = noFragment.Split('&').Select(x => x.Split('=', 2)).Where(x => x[0] == "encrypted").ToArray();
        // Duplicate, missing or empty encrypted parameters are rejected; from
        // ?a=1&encrypted=abc#top the result is abc.
        if (parameters.Length != 1 || parameters[0].Length != 2 || parameters[0][1].Length == 0) throw new FormatException("Paste exactly one nonempty encrypted parameter.");
        return parameters[0][1];
    }

    public static string DecodeOnce(string value)
    {
        // A percent sign not followed by two hex digits is refused. Only one decode happens, so
        // %2541 becomes %41.
        if (Regex.IsMatch(value, "%(?![0-9a-fA-F]{2})")) throw new FormatException("Invalid URL encoding.");
        return Uri.UnescapeDataString(value);
    }

    /// <summary>
    /// Keeps ASCII letters, digits and -_.!~*'() and writes every other UTF-8 byte as uppercase
    /// percent hex, so ab+/= becomes ab%2B%2F%3D.
    /// </summary>
    public static string Encode(string text) => string.Concat(Utf8.GetBytes(text).Select(b => b is >= 65 and <= 90 or >= 97 and <= 122 or >= 48 and <= 57 || "-_.!~*'()".Contains((char)b) ? ((char)b).ToString() : "%" + b.ToString("X2")));

    public static string ConvertText(string input, string key, Algorithm algorithm, bool decrypt, bool urlEncoded)
    {
        if (input.Length == 0) throw new FormatException("Enter text to convert.");
        if (decrypt) return Decrypt(input, key, algorithm);
        // Only CBC input that starts with a brace after leading whitespace goes through
        // JsonTools.ReferenceObject. Decryption ignores urlEncoded because Decrypt decodes on its
        // own.
        var text = algorithm == Algorithm.CBC && input.TrimStart().StartsWith('{') ? JsonTools.ReferenceObject(input) : input;
        var encrypted = Encrypt(text, key, algorithm);
        return urlEncoded ? Encode(encrypted) : encrypted;
    }
}
