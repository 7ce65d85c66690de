using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// PlayerPrefs strings kept encrypted with a password, so the stored credentials are not readable in the prefs file.
/// </summary>
public static class SecurePlayerPrefs {

    static IEncryption encryption = new AesGcmEncryption();

    public static void SetString(string key, string value, string password) {
        PlayerPrefs.SetString(key, encryption.Encrypt(value, password));
    }

    // An absent key, or a value saved with another password, gives string.Empty.
    public static string GetString(string key, string password) {
        string value;
        if (encryption.TryDecrypt(PlayerPrefs.GetString(key), password, out value)) {
            return value;
        }
        return string.Empty;
    }
}

/// <summary>
/// AES-GCM with a key derived from the password and a random salt; the tag makes a wrong password fail, never give
/// garbage. The cipher text is base64 of salt, nonce, tag and encrypted bytes.
/// </summary>
public class AesGcmEncryption : IEncryption {

    const int SaltSize = 16;
    const int NonceSize = 12;
    const int TagSize = 16;

    static byte[] DeriveKey(string password, byte[] salt) {
        return Rfc2898DeriveBytes.Pbkdf2(password, salt, 10000, HashAlgorithmName.SHA256, 32);
    }

    public string Encrypt(string plainText, string password) {
        byte[] plain = Encoding.UTF8.GetBytes(plainText);
        byte[] data = new byte[SaltSize + NonceSize + TagSize + plain.Length];
        RandomNumberGenerator.Fill(data.AsSpan(0, SaltSize + NonceSize));
        using (AesGcm aes = new AesGcm(DeriveKey(password, data[..SaltSize]), TagSize)) {
            aes.Encrypt(data.AsSpan(SaltSize, NonceSize), plain, data.AsSpan(SaltSize + NonceSize + TagSize), data.AsSpan(SaltSize + NonceSize, TagSize));
        }
        return Convert.ToBase64String(data);
    }

    public bool TryDecrypt(string cipherText, string password, out string plainText) {
        plainText = null;
        byte[] data = new byte[cipherText.Length];
        int length;
        if (!Convert.TryFromBase64String(cipherText, data, out length) || length < SaltSize + NonceSize + TagSize) {
            return false;
        }
        byte[] plain = new byte[length - SaltSize - NonceSize - TagSize];
        try {
            using (AesGcm aes = new AesGcm(DeriveKey(password, data[..SaltSize]), TagSize)) {
                aes.Decrypt(data.AsSpan(SaltSize, NonceSize), data.AsSpan(SaltSize + NonceSize + TagSize, plain.Length), data.AsSpan(SaltSize + NonceSize, TagSize), plain);
            }
        } catch (CryptographicException) {
            return false;
        }
        plainText = Encoding.UTF8.GetString(plain);
        return true;
    }
}
