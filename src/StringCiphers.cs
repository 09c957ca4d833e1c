/*
 * Holds two string ciphers. ProtectedStringCipher wraps Windows DPAPI for the current user, with
 * fixed extra entropy and Base64 text. TripleDesStringCipher runs Triple DES with a fixed key and
 * IV. Encrypt reads Base64 and returns the ciphertext as UTF-16 text, and Decrypt turns that back
 * into Base64.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

internal class ProtectedStringCipher : MigrationContext
{
    /// <summary>
    /// UTF-8 bytes of _key, passed as entropy to both Protect and Unprotect, which must match for
    /// unprotecting to succeed.
    /// </summary>
    private readonly byte[] _keyBytes;
    private readonly string _key = "robin42%";

    public ProtectedStringCipher()
    {
        _keyBytes = UTF8Encoding.UTF8.GetBytes(_key);
    }

    public string Protect(string s)
    {
        // UTF-16 bytes; Unprotect decodes with the same encoding.
        var bytes = Encoding.Unicode.GetBytes(s);

        // CurrentUser scope means only the same Windows user can unprotect the result.
        var encryptedBytes = ProtectedData.Protect(bytes, _keyBytes, DataProtectionScope.CurrentUser);
        return Convert.ToBase64String(encryptedBytes);
    }

    public string Unprotect(string s)
    {
        var protectedBytes = Convert.FromBase64String(s);
        var bytes = ProtectedData.Unprotect(protectedBytes, _keyBytes, DataProtectionScope.CurrentUser);
        return Encoding.Unicode.GetString(bytes);
    }

    /// <summary>
    /// Returns null when decryption fails; malformed Base64 still throws, because only
    /// CryptographicException is caught.
    /// </summary>
    public string TryUnprotect(string s)
    {
        try
        {
            return Unprotect(s);
        }
        catch (CryptographicException)
        {
            return null;
        }
    }
}

internal static class TripleDesStringCipher
{
    internal static string Decrypt(string encryptedValue)
    {
        var tdes = new TripleDESCryptoServiceProvider();

        var chars = "robin42%";
        // Each character is cast straight to a byte.
        var keyBytes = chars.Select(p => (byte)p).ToArray();
        var chars2 = "robin";
        var ivBytes = chars2.Select(p => (byte)p).ToArray();

        var decryptor = tdes.CreateDecryptor(
            keyBytes,
            ivBytes);

        // Reverses the UTF-16 text produced by Encrypt back into ciphertext bytes.
        var encryptedValueBytes = Encoding.Unicode.GetBytes(encryptedValue);

        var decryptedBytes = decryptor.TransformFinalBlock(
            encryptedValueBytes,
            0,
            encryptedValueBytes.Length);

        return Convert.ToBase64String(decryptedBytes);
    }

    internal static string Encrypt(string unencryptedValue)
    {
        var tdes = new TripleDESCryptoServiceProvider();

        var chars = "robin42%";
        var keyBytes = chars.Select(p => (byte)p).ToArray();
        var chars2 = "robin";
        var ivBytes = chars2.Select(p => (byte)p).ToArray();

        var encryptor = tdes.CreateEncryptor(
            keyBytes,
            ivBytes);

        // The input must be valid Base64, or FromBase64String throws.
        var decryptedStringBytes = Convert.FromBase64String(unencryptedValue);

        var encryptedBytes = encryptor.TransformFinalBlock(
            decryptedStringBytes,
            0,
            decryptedStringBytes.Length);

        return Encoding.Unicode.GetString(encryptedBytes);
    }
}
