/*
 * Keeps JSON config files cached in memory by full path and writes them to disk lazily. Save2File
 * stores the object in m_FileName2JSON, queues its path in m_SaveList and makes sure one
 * persistent "ConfigIniSave" GameObject carries this component. That component's RealSave
 * reschedules itself every second and writes one queued file per call through SaveNow, and
 * OnDestroy flushes whatever is still queued. Get, Set and Del go through ReadFromFile, which
 * returns the cached object or parses it from disk. RawSave and RawRead handle bytes directly, and
 * EncryptDES and DecryptDES turn strings into Base64 DES text and back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;

using UnityEngine;

using Boomlagoon.JSON;

public class ConfigIni : MonoBehaviour
{
    /// <summary>
    /// Save2File looks for a GameObject with this name, so that only one saver object is created.
    /// </summary>
    public static string CONFIG_INI_OBJECT = "ConfigIniSave";

    // DES加密解密的默认密钥
    public static string m_Key = "KEY_HERE";
    // DES加密解密的默认偏移量，用作加密解密初始化向量(IV)，如果为null就用系统默认的8 Bytes 作为IV
    public static byte[] m_RGBIV = {0x90, 0xAB, 0xEF, 0x12, 0x34, 0xCD, 0x56, 0x78};

    /// <summary>
    /// The key is the full path, Config.CONFIG_SAVE_PATH plus the file name. Readers and the writer
    /// share it, so Get sees changes that have not yet been written.
    /// </summary>
    public static Dictionary<string, JSONObject> m_FileName2JSON = new Dictionary<string, JSONObject>();
    /// <summary>
    /// Paths waiting to be written, in FIFO order. Save2File adds each path at most once.
    /// </summary>
    public static List<string> m_SaveList = new List<string>();

    void Start()
    {
        // The first write happens one second after the saver starts.
        Invoke("RealSave", 1.0f);
    }

    void OnDestroy()
    {
        // Each SaveNow call removes one entry before it writes, so this loop ends even when an
        // entry is skipped.
        while (m_SaveList.Count > 0)
        {
            SaveNow();
        }
    }

    public void RealSave()
    {
        // Cancelling first keeps a single pending RealSave. With this timing, three queued files
        // take about three seconds to write.
        CancelInvoke("RealSave");
        Invoke("RealSave", 1.0f);
        ConfigIni.SaveNow();
    }

    public static void SaveNow()
    {
        // An empty queue does nothing.
        if ( m_SaveList.Count < 1 ) { return; }
        string fileName = m_SaveList[0];
        m_SaveList.RemoveAt(0);

        // A queued path with no cached object is dropped.
        if (!m_FileName2JSON.ContainsKey(fileName))
        {
            return;
        }
        JSONObject obj = m_FileName2JSON[fileName];
        if ( obj == null ) { return; }
        // The object is serialized at write time, so edits made after Save2File are also written.
        string jsonStr = obj.ToString();

        string folder = Path.GetDirectoryName(fileName);
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
        // Exceptions are not caught here, so they reach RealSave or OnDestroy.
        File.WriteAllText(fileName, jsonStr, Encoding.UTF8);
    }

    public static string EncryptDES(string sEncryptString)
    {
        // DES takes an 8-byte key, so m_Key must encode to exactly 8 UTF-8 bytes.
        byte[] rgbKey = System.Text.Encoding.UTF8.GetBytes(m_Key);
        byte[] inputByteArray = Encoding.UTF8.GetBytes(sEncryptString);
        DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
        MemoryStream mStream = new MemoryStream();
        CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, m_RGBIV), CryptoStreamMode.Write);
        cStream.Write(inputByteArray, 0, inputByteArray.Length);
        // This pads the last block, using PKCS7 by default. For example, 5 input bytes become 8
        // cipher bytes, which is 12 Base64 characters.
        cStream.FlushFinalBlock();
        byte[] tolOut = mStream.ToArray();
        return Convert.ToBase64String(tolOut);
    }

    public static string DecryptDES(string sDecryptString)
    {
        byte[] rgbKey = System.Text.Encoding.UTF8.GetBytes(m_Key);
        // The input must be Base64 made by EncryptDES with the same key and IV. Otherwise this
        // call or FlushFinalBlock throws, and nothing here catches it.
        byte[] inputByteArray = Convert.FromBase64String(sDecryptString);
        DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();
        MemoryStream mStream = new MemoryStream();
        CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(rgbKey, m_RGBIV), CryptoStreamMode.Write);
        cStream.Write(inputByteArray, 0, inputByteArray.Length);
        cStream.FlushFinalBlock();
        return Encoding.UTF8.GetString(mStream.ToArray());
    }

    public static JSONObject ReadFromFile(string sConfigFile)
    {
        try
        {
            string fileName = Config.CONFIG_SAVE_PATH + sConfigFile;
            JSONObject jsonObj = null;
            // The cache comes first, so changes that are still unsaved win over the file on disk.
            if (m_FileName2JSON.ContainsKey(fileName))
            {
                jsonObj = m_FileName2JSON[fileName];
            }
            else if (File.Exists(fileName))
            {
                string contentFromFile = File.ReadAllText(fileName, Encoding.UTF8);
                char[] charArray = contentFromFile.ToCharArray();
                // Drop a leading byte order mark so the parser starts at the JSON text.
                if ( charArray.Length > 0 && charArray[0] == '\uFEFF' ) {
                    contentFromFile = new string(charArray, 1, charArray.Length-1);
                }
                jsonObj = JSONObject.Parse(contentFromFile);
            }
            // When the file is missing or cannot be parsed, any file is deleted and an empty
            // object is used.
            if ( jsonObj == null ) {
                File.Delete(fileName);
                jsonObj = new JSONObject();
            }

            // Callers edit the returned instance in place, so later calls must get this same
            // object.
            m_FileName2JSON[fileName] = jsonObj;

            return jsonObj;
        }
        catch ( System.Exception e )
        {
            Debug.LogException(e);
        }
        // After an error, a fresh object is returned that is not cached.
        return new JSONObject();
    }

    public static void RawSave(string sFile, byte[] bs)
    {
        try
        {
            string fileName = Config.CONFIG_SAVE_PATH + sFile;
            string folder = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // The bytes are written at once, bypassing the cache and the save queue.
            File.WriteAllBytes(fileName, bs);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static byte[] RawRead(string sFile)
    {
        try
        {
            string fileName = Config.CONFIG_SAVE_PATH + sFile;
            if (File.Exists(fileName))
            {
                return File.ReadAllBytes(fileName);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        // Returns null when the file is missing or reading fails.
        return null;
    }

    /// <summary>
    /// 将JSONObject写入文件。
    /// 建议1秒内如果写入多次，只写入一次。从而加速。
    /// </summary>
    public static void Save2File(string sConfigFile, JSONObject obj)
    {
        try
        {
            string fileName = Config.CONFIG_SAVE_PATH + sConfigFile;

            m_FileName2JSON[fileName] = obj;

            if (m_SaveList.IndexOf(fileName) < 0)
            {
                m_SaveList.Add(fileName);
            }

            // The saver is created on demand. DontDestroyOnLoad keeps it across scene loads, so
            // the queue keeps draining.
            GameObject go = GameObject.Find( CONFIG_INI_OBJECT);
            if ( go == null ) {
                go = new GameObject(CONFIG_INI_OBJECT);
                DontDestroyOnLoad(go);
                go.AddComponent<ConfigIni>();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void Set(string sConfigFile, string sKey, string value)
    {
        JSONObject jsonObj = ConfigIni.ReadFromFile(sConfigFile);
        // JSON text such as {"a":1} is stored as a nested object. When Parse returns null, as for
        // abc, the raw string is stored.
        JSONObject newObj = JSONObject.Parse(value);
        if (newObj != null)
        {
            jsonObj[sKey] = newObj;
        }
        else
        {
            jsonObj[sKey] = value;
        }
        Save2File(sConfigFile, jsonObj);
    }

    public static void Del(string sConfigFile, string sKey)
    {
        JSONObject jsonObj = ConfigIni.ReadFromFile(sConfigFile);
        if (jsonObj.ContainsKey(sKey))
        {
            jsonObj.Remove(sKey);
        }
        // The file is queued for saving even when the key was absent.
        Save2File(sConfigFile, jsonObj);
    }

    public static string Get(string sConfigFile, string sKey)
    {
        JSONObject jsonObj = ConfigIni.ReadFromFile(sConfigFile);
        if (jsonObj.ContainsKey(sKey))
        {
            string str = jsonObj[sKey].Str;
            if (str==null)
            {
                // A value that is not a string is returned as serialized JSON. If it has neither
                // Str nor Obj, the result is an empty string.
                JSONObject objValue = jsonObj[sKey].Obj;
                if (objValue == null)
                {
                    return string.Empty;
                }
                return objValue.ToString();
            }
            return str;
        }
        return string.Empty;
    }
}
