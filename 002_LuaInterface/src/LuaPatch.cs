/*
 * Serves Lua script bytes from one packed patch file, using a JSON index that maps each script
 * name to a "pos,len" byte range. The index is parsed on the first lookup and cached in
 * m_ScriptInfo until Reset clears it. Chunks that are not LuaJIT bytecode are treated as
 * DES-encrypted UTF-8 text. They are decrypted, and a snippet that creates the script's nested
 * namespace tables is run in the current Lua state. When data is missing or unreadable, the bad
 * file is deleted and an alert is shown; closing the alert asks LuaProxy to reset with reason
 * "scripterr".
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Boomlagoon.JSON;
using ICSharpCode.SharpZipLib.Zip;
using Object = UnityEngine.Object;


public class LuaPatch : MonoBehaviour
{
    public static Dictionary<string, byte[]> m_WinScriptContainer = new Dictionary<string, byte[]>();
    public static JSONObject m_ScriptInfo = null;

    /// <summary>
    /// Extracts only the first entry of the zip at sZipPath into a file whose path has "_zip"
    /// removed, so scripts_zip becomes scripts. GetScriptPath and GetScriptInfoPath resolve to
    /// these extracted names. Data is copied in 4096-byte blocks until Read returns 0.
    /// </summary>
    static public void Unzip(string sZipPath, string sPassword)
    {
        // This is a static SharpZipLib setting, so it applies to every later zip operation in the
        // process.
        ZipConstants.DefaultCodePage = 0;

        string sNotZipPath = sZipPath.Replace("_zip", string.Empty);
        using (FileStream fsNotZip = File.Create(sNotZipPath))
        using (ZipInputStream s = new ZipInputStream(File.OpenRead(sZipPath)))
        {
            ZipEntry theEntry = s.GetNextEntry();
            s.Password = sPassword;
            int size = 0;
            byte[] data = new byte[4096];
            while ((size = s.Read(data, 0, data.Length)) > 0)
            {
                fsNotZip.Write(data, 0, size);
            }
            fsNotZip.Flush();
            fsNotZip.Close();
            s.Close();
        }
    }

 
    /// <summary>
    /// In-memory form of the file Unzip: returns the decompressed bytes of the first entry only.
    /// </summary>
    static public byte[] Unzip(byte[] input,string sPassword)
    {
        ZipConstants.DefaultCodePage = 0;

        MemoryStream OutPutStream = new MemoryStream();
        ZipInputStream InPutStreamtmp = new ZipInputStream(new MemoryStream(input));
        ZipEntry theEntry = InPutStreamtmp.GetNextEntry();
        InPutStreamtmp.Password = sPassword;
        int size = 0;
        byte[] data = new byte[4096];
        while ((size = InPutStreamtmp.Read(data, 0, data.Length)) > 0)
        {
            OutPutStream.Write(data, 0, size);
        }

        byte[] output = OutPutStream.ToArray();
        OutPutStream.Dispose();
        InPutStreamtmp.Close();

        return output;
    }




    /// <summary>
    /// Builds Lua code that creates each prefix of a dotted name as a table if it is still nil. For
    /// "ui.main.panel" it emits three guards, for ui, ui.main and ui.main.panel, in that order, so
    /// each parent exists before its child is assigned.
    /// </summary>
    static public string GetNamespaceCode(string sScriptName)
    {

        string[] s_Namespace= sScriptName.Split('.');  
        string sScriptPath = string.Empty;
        string sNamespaceCode = string.Empty;

        for (int i = 0; i < s_Namespace.Length; ++i)
        {
            string sBase = s_Namespace[i];

            if (string.IsNullOrEmpty(sScriptPath))
            {
                sScriptPath += sBase;
            }
            else
            {
                sScriptPath += "." + sBase;
            }
          

            sNamespaceCode += string.Format("if {0} == nil then\n\t{0} = {1}\nend\n", sScriptPath, "{}");
        }
        return sNamespaceCode;

    }








    static public string GetScriptInfoPath()
    {
        string sInfo = Config.SCRIPT_INFO_FILE;      
        string sInfoZip = sInfo + "_zip";
        
        // The save path is looked up under the "_zip" name and the suffix is then stripped, so the
        // result points at the file Unzip writes out.
        string sInfoPath = VersionChecker.GetSavePath(sInfoZip).Replace("_zip", string.Empty);
        if (string.IsNullOrEmpty(sInfoPath))
        {
            Debug.LogError("GetScriptInfoPath " + sInfoZip + " " + VersionChecker.m_ServerVersion.ToString());
        }
        
        return sInfoPath;        
    }
    static public string GetScriptPath()
    {
       
        string sScript = Config.SCRIPT_FILE;        
        string sScriptZip = sScript + "_zip";


        string sPatchPath = VersionChecker.GetSavePath(sScriptZip).Replace("_zip", string.Empty);

 
        if (string.IsNullOrEmpty(sPatchPath))
        {
            Debug.LogError("GetScriptPath " + sScriptZip + " " + VersionChecker.m_ServerVersion.ToString());
        }
        
        
        return sPatchPath;
        
    }
    /// <summary>
    /// Falls back between a module name and its package initializer. If "ui.main" has no index
    /// entry, "ui.main.__init__" is tried. If a name ending in __init__ is missing, the __init__
    /// text is stripped and the rest of the name is tried.
    /// </summary>
    static public byte[] GetScript(string sScriptName)
    {
       
        byte[] ret = GetScript2(sScriptName);
        if (ret == null)
        {
            if (sScriptName.EndsWith("__init__"))
            {
                ret = GetScript2(sScriptName.Replace("__init__", string.Empty));
            }
            else
            {
                ret = GetScript2(sScriptName + ".__init__");
            }
        }

        return ret;        
    }

    /// <summary>
    /// Returns null when the index file is absent or unparsable, when the name has no entry, or
    /// when the patch file is missing or fails to decrypt.
    /// </summary>
    static public byte[] GetScript2(string sScriptName)
    {
        if (m_ScriptInfo == null)
        {
            string sInfoPath = GetScriptInfoPath();
            if (!File.Exists(sInfoPath))
            {                
                Debug.Log("!File.Exists(sInfoPath) " + sInfoPath);
                return null;
            }
            Debug.Log("script info exists");

            // On a parse failure the index is deleted so it is not reused, and closing the alert
            // triggers a reset through OnLoadScriptDataError.
            m_ScriptInfo = JSONObject.Parse(File.ReadAllText(sInfoPath));
            if (m_ScriptInfo == null)
            {
                {
                    Debug.Log("m_ScriptInfo == null");
                    File.Delete(sInfoPath);
                    UIAlertView.ShowAlert("提示", "游戏资源缺失");
                    UIAlertView.m_OnClickClose = OnLoadScriptDataError;
                }
                return null;
            }
            Debug.Log("script info ok");
        }

        if (m_ScriptInfo.ContainsKey(sScriptName) == false)
        {
            return null;
        }
        

        JSONObject o = m_ScriptInfo[sScriptName].Obj;
        // The pos field holds "offset,length"; for "1024,300", 300 bytes are read starting at byte
        // 1024 of the patch file.
        string sPosLength = o["pos"].Str;
        string[] s_PosLength = sPosLength.Split(',');
        int iPos = int.Parse(s_PosLength[0]);
        int iLen = int.Parse(s_PosLength[1]);
        

        string sPatchPath = GetScriptPath();
        if (!File.Exists(sPatchPath))
        {      
            Debug.Log("!File.Exists (sPatchPath) " + sPatchPath);
            UIAlertView.ShowAlert("提示", "游戏资源缺失");
            UIAlertView.m_OnClickClose = OnLoadScriptDataError;
            return null;
        }

        FileStream fs = new FileStream(sPatchPath, FileMode.Open, FileAccess.Read, FileShare.Read);
        fs.Seek(iPos, SeekOrigin.Begin);
        byte[] bytes = new byte[iLen];
        fs.Read(bytes, 0, iLen);
        fs.Close();

        // LuaJIT bytecode is returned unchanged; anything else goes through decryption.
        if (CheckLuaJIT(bytes) == false)
        {
            string sScriptData = string.Empty;
            try
            {
                string sData = System.Text.Encoding.UTF8.GetString(bytes);
                char[] ca = sData.ToCharArray();
                // A leading U+FEFF byte order mark left by UTF-8 decoding is dropped before the
                // text goes to DecryptDES.
                if (ca.Length > 0 && ca[0] == 0xFEFF)
                {
                    sData = new string(ca, 1, ca.Length - 1);
                }
                
                sScriptData = LuaDES.DecryptDES(sData);                
                bytes = System.Text.Encoding.UTF8.GetBytes(sScriptData);
            }
            catch(Exception e)
            {                
               
                Debug.LogException(e);

                File.Delete(sPatchPath);
                UIAlertView.ShowAlert("提示", "游戏资源缺失");
                UIAlertView.m_OnClickClose = OnLoadScriptDataError;
                return null;
            }

            // Runs the namespace guards in the live Lua state before the bytes are returned; this
            // is skipped when no LuaProxy exists yet.
            string namespaceCode = GetNamespaceCode(sScriptName);
            if (!string.IsNullOrEmpty(namespaceCode) && LuaProxy.HasInstance())
            {
                LuaProxy lp = LuaProxy.GetInstance();
                lp.DoString(namespaceCode, "chunk");
            }
        }

        return bytes;
    }

    /// <summary>
    /// Schedules a deferred LuaProxy reset with reason "scripterr", which RealReset handles by
    /// reloading the Main level.
    /// </summary>
    static public void OnLoadScriptDataError()
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy.GetInstance().Reset("scripterr", string.Empty);
        }
    }

    /// <summary>
    /// 0x1B followed by "LJ" is the LuaJIT bytecode header; input shorter than three bytes never
    /// counts as bytecode.
    /// </summary>
    static public bool CheckLuaJIT(byte[] bytes)
    {
        if (bytes == null || bytes.Length < 3)
        {
           return false;
        }

        if (bytes[0] == 0x1B && bytes[1] == 'L' && bytes[2] == 'J')
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Called at the end of LuaProxy.Release, so the next lookup rereads the index from disk.
    /// </summary>
    static public void Reset()
    {
        m_ScriptInfo = null;
        m_WinScriptContainer = new Dictionary<string, byte[]>();
    }
}
