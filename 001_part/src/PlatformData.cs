/*
 * Keeps small key-value settings as JSON objects in files under Unity's persistent data folder.
 * Each file is stored as DES-encrypted, Base64-encoded text. ReadFromFile decrypts and parses a
 * file, and Save2File serialises, encrypts and writes one. Set, Del and Get each read the whole
 * file on every call, and Set and Del write it back, so nothing is cached between calls. RawSave
 * and RawRead move bytes with no encryption. Every path is the plain concatenation of
 * persistentDataPath and the given name, so a name without a leading separator is joined straight
 * onto the folder name.
 */
using Boomlagoon.JSON;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class PlatformData
{
    /// <summary>
    /// Key and IV used by both EncryptDES and DecryptDES. The key is turned into bytes with UTF-8,
    /// and DES takes an 8-byte key. Changing either value makes files saved earlier fail to
    /// decrypt, and ReadFromFile then returns an empty object.
    /// </summary>
    public static string m_Key = "PLACEHLD";
    public  static byte[] m_RGBIV = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    /// <summary>
    /// Encrypts the UTF-8 bytes with DES, using the provider's default CBC mode and PKCS7 padding,
    /// and returns Base64. For example, 10 input bytes pad to 16, which gives 24 Base64 characters.
    /// </summary>
    public static string EncryptDES(string sEncryptString)
    {
        byte[] bIn = Encoding.UTF8.GetBytes(sEncryptString);
        byte[] rgbIV = m_RGBIV;
        byte[] rgbKey = Encoding.UTF8.GetBytes(m_Key);
        DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
        MemoryStream stream = new MemoryStream();
        CryptoStream cryptoStream = new CryptoStream(stream, provider.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
        cryptoStream.Write(bIn, 0, bIn.Length);
        // Writes the last padded block; without it the final partial block never reaches the
        // MemoryStream.
        cryptoStream.FlushFinalBlock();
        return Convert.ToBase64String(stream.ToArray());
    }

    /// <summary>
    /// Reverses EncryptDES. Malformed Base64 throws FormatException, a wrong key or damaged data
    /// typically throws CryptographicException, and both reach the caller.
    /// </summary>
    public static string DecryptDES(string sDecryptString)
    {
        byte[] rgbKey = Encoding.UTF8.GetBytes(m_Key);
        byte[] rgbIV = m_RGBIV;
        byte[] bInput = Convert.FromBase64String(sDecryptString);
        DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
        MemoryStream stream = new MemoryStream();
        CryptoStream cryptoStream = new CryptoStream(stream, provider.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
        cryptoStream.Write(bInput, 0, bInput.Length);
        cryptoStream.FlushFinalBlock();
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    /// <summary>
    /// Never returns null. A missing file, a read or decrypt failure, or unparsable text all yield
    /// a new empty JSONObject, so Set, Del and Get can index the result directly.
    /// </summary>
    public static JSONObject ReadFromFile(string sConfigFile)
    {
        try
        {
            string sFullFile = Application.persistentDataPath + sConfigFile;
            if (File.Exists(sFullFile))
            {
                string s = File.ReadAllText(sFullFile, Encoding.UTF8);
                s = DecryptDES(s);
                char[] cs = s.ToCharArray();
                // Strips a leading U+FEFF byte-order mark so parsing starts at the first real
                // character.
                if (cs.Length > 0 && cs[0] == 0xFEFF)
                {
                    s = new string(cs, 1, cs.Length - 1);
                }

                JSONObject obj = JSONObject.Parse(s);
                // When the text decrypts but gives no object, the file is deleted, so the next
                // save starts from an empty object.
                if (obj == null)
                {
                    File.Delete(sFullFile);
                    obj = new JSONObject();

                    Debug.LogWarning("error config " + sConfigFile +" " + s);
                }

                return obj;
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        return new JSONObject();
    }

    /// <summary>
    /// Writes the bytes unencrypted and creates the parent folder first. Errors are only logged, so
    /// the caller cannot tell that a write failed.
    /// </summary>
    public static void RawSave(string sFile, byte[] bs)
    {
        try
        {
            string sFullFile = Application.persistentDataPath + sFile;
            string sDir = Path.GetDirectoryName(sFullFile);
            if (!Directory.Exists(sDir))
            {
                Directory.CreateDirectory(sDir);
            }

            File.WriteAllBytes(sFullFile, bs);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Returns the file's bytes as stored, or null when the file is missing or cannot be read.
    /// </summary>
    public static byte[] RawRead(string sFile)
    {
        try
        {
            string sFullFile = Application.persistentDataPath + sFile;
            if (File.Exists(sFullFile))
            {
                return File.ReadAllBytes(sFullFile);
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        return null;
    }

    /// <summary>
    /// Replaces any existing file with the encrypted text. Failures are only logged.
    /// </summary>
    public static void Save2File(string sConfigFile, JSONObject obj)
    {
        try
        {
            string s = obj.ToString();
            s = EncryptDES(s);

            string sFullFile = Application.persistentDataPath + sConfigFile;
            string sDir = Path.GetDirectoryName(sFullFile);
            if (!Directory.Exists(sDir))
            {
                Directory.CreateDirectory(sDir);
            }

            File.WriteAllText(sFullFile, s, Encoding.UTF8);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// If the value text parses as a JSON object, it is stored nested; otherwise it is stored as a
    /// plain string. For example, {"a":1} is nested, while abc is stored as "abc".
    /// </summary>
    public static void Set(string sConfigFile, string sKey, string value)
    {
        JSONObject obj = ReadFromFile(sConfigFile);
        JSONObject vO = JSONObject.Parse(value);
        if (vO != null)
        {
            obj[sKey] = vO;
        }
        else
        {
            obj[sKey] = value;
        }
        Save2File(sConfigFile, obj);
    }

    /// <summary>
    /// Rewrites the file even when the key is absent.
    /// </summary>
    public static void Del(string sConfigFile, string sKey)
    {
        JSONObject obj = ReadFromFile(sConfigFile);
        if (obj.ContainsKey(sKey))
        {
            obj.Remove(sKey);
        }

        Save2File(sConfigFile, obj);
    }

    /// <summary>
    /// Returns a string value as is, a nested object as JSON text, and an empty string when the key
    /// is missing or both Str and Obj are null.
    /// </summary>
    public static string Get(string sConfigFile, string sKey)
    {
        JSONObject obj = ReadFromFile(sConfigFile);
        
        if (obj.ContainsKey(sKey))
        {
            string sValue = obj[sKey].Str;
            if (sValue == null)
            {
                JSONObject vO = obj[sKey].Obj;
                if (vO == null)
                {
                    return string.Empty;
                }
                else
                {
                    return vO.ToString();
                }
            }
            else
            {
                return sValue;
            }
        }
        else
        {
            return string.Empty;
        }
    }
}
