/*
 * Computes MD5 hashes as 32-character lowercase hex strings from a byte array, from a string's
 * UTF-8 bytes, or from a whole file read into memory.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class MD5Util
{
    public MD5Util()
    {
    }

    public static String MD5(byte[] bytes)
    {
        MD5 md5 = new MD5CryptoServiceProvider();

        byte[] hashBytes = md5.ComputeHash(bytes);
        StringBuilder hex = new StringBuilder(32);
        for (int i = 0; i < hashBytes.Length; i++)
        {
            // PadLeft keeps leading zeros, so 0x0A becomes "0a" and the 16 hash bytes always give
            // 32 characters.
            hex.Append(hashBytes[i].ToString("x").PadLeft(2, '0'));
        }
        String sHash = hex.ToString();

        // Clear resource
        md5.Clear();

        return sHash;
    }

    public static String StrMD5(string sText)
    {
        return MD5(Encoding.UTF8.GetBytes(sText));
    }

    public static String FileMD5(string sFileName)
    {
        return MD5(File.ReadAllBytes(sFileName));
    }
}
