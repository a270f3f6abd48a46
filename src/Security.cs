/*
 * Encrypts save strings with Rijndael (default 128-bit block, so AES) in ECB mode with PKCS7
 * padding and returns Base64 text, and Decrypt reverses it, so Decrypt(Encrypt(s)) gives back s.
 * Both methods build a new transform on each call from the same static key.
 */
using System.Security.Cryptography;
using System.Text;
using System;
using UnityEngine;

public class Security
{
    /// <summary>
    /// Its UTF-8 bytes become the key, so it must encode to 16, 24 or 32 bytes.
    /// </summary>
    private static string key = "12345678901234567890123456789012";

    public static string Encrypt(string toEncrypt)
    {
        byte[] keyArray = Encoding.UTF8.GetBytes(key);
        byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);

        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateEncryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    public static string Decrypt(string toDecrypt)
    {
        byte[] keyArray = Encoding.UTF8.GetBytes(key);
        // Throws FormatException on input that is not Base64, and a CryptographicException when
        // the padding is invalid after decryption.
        byte[] toDecryptArray = Convert.FromBase64String(toDecrypt);

        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateDecryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
        return Encoding.UTF8.GetString(resultArray);
    }
}
