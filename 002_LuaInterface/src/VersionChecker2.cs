/// <summary>
/// Runs the startup version check as a chain of coroutines. StartCheck resets VersionChecker's
/// shared static state and loads the compressed config from the first reachable patch URL.
/// CheckVersion then makes sure each script package is saved, unpacked and matching its MD5. The
/// steps share state only through VersionChecker statics, so their order matters. After a check
/// without a version error, Lua is told through libs.resmgr.OnVersionCheck2. Otherwise the
/// component replaces itself and the whole check runs again.
/// </summary>
public class VersionChecker2 : UnityEngine.MonoBehaviour
{
	public static string VERSIONCHECKER_OBJECT = "VersionChecker2";
	public static System.IO.FileStream m_FileLock;
	public VersionChecker2()
	{
	}
	/// <summary>
	/// Returns true, so the wait loop in StartCheck passes at once.
	/// </summary>
	public static bool GetFileLock()
	{
		return true;
	}
	/// <summary>
	/// Has no effect; it is called after a successful check.
	/// </summary>
	public static void ReleaseFileLock()
	{
	}
	/// <summary>
	/// Unpacks a saved "_zip" package when its unpacked copy is missing. The unpacked path drops
	/// every "_zip" from the save path, so a name ending "_zip_32" becomes one ending "_32". Any
	/// exception is logged and an alert shown, and the unzip is retried every two seconds with no
	/// limit, so the coroutine ends only once it succeeds.
	/// </summary>
	internal static System.Collections.IEnumerator UnZipScript(string sBundle)
	{
		string sSavePath = VersionChecker.GetSavePath(sBundle);
		string sDir = System.IO.Path.GetDirectoryName(sSavePath);
		if (System.IO.File.Exists(sSavePath))
		{
			string sUnZipPath = sSavePath.Replace("_zip", string.Empty);
			if (!System.IO.File.Exists(sUnZipPath))
			{
				while (true)
				{
					bool bFailed = false;
					try
					{
						if (!System.IO.Directory.Exists(sDir))
						{
							System.IO.Directory.CreateDirectory(sDir);
						}
						LuaPatch.Unzip(sSavePath, Config.ZIP_PWD);
						// Clears an alert left by an earlier failed try.
						UIAlertView.Close();
					}
					catch (System.Exception e)
					{
						UnityEngine.Debug.LogException(e);
						bFailed = true;
					}
					if (!bFailed)
					{
						break;
					}
					UIAlertView.ShowAlert("提示", "由于存储空间不足或权限不足， " + sUnZipPath + " 不能成功保存，请再试一次。");
					yield return new UnityEngine.WaitForSeconds(2f);
				}
			}
		}
	}
	/// <summary>
	/// Copies the packaged script from Config.LUA_PATCH_PATH to its save path if nothing is saved
	/// there yet, retrying every two seconds after an exception as UnZipScript does. A null load is
	/// only logged and still counts as success, so the save file can stay missing.
	/// </summary>
	private System.Collections.IEnumerator SaveScript(string sBundle)
	{
		string sRawPath = Config.LUA_PATCH_PATH + "/" + VersionChecker.GetSaveName(sBundle);
		string sSavePath = VersionChecker.GetSavePath(sBundle);
		if (!System.IO.File.Exists(sSavePath))
		{
			string sDir = System.IO.Path.GetDirectoryName(sSavePath);
			while (true)
			{
				bool bFailed = false;
				try
				{
					if (!System.IO.Directory.Exists(sDir))
					{
						System.IO.Directory.CreateDirectory(sDir);
					}
					byte[] bs = ResourceLoader.LoadFromAssets(sRawPath);
					if (bs != null)
					{
						System.IO.File.WriteAllBytes(sSavePath, bs);
					}
					else
					{
						UnityEngine.Debug.Log("can not load raw script");
					}
					UIAlertView.Close();
				}
				catch (System.Exception e)
				{
					UnityEngine.Debug.LogException(e);
					bFailed = true;
				}
				if (!bFailed)
				{
					break;
				}
				UIAlertView.ShowAlert("提示", "由于存储空间不足或权限不足， " + sSavePath + " 不能成功保存，请再试一次。");
				yield return new UnityEngine.WaitForSeconds(2f);
			}
		}
	}
	/// <summary>
	/// Tries each base URL plus sBundle in turn and needs at least one base URL. Once every URL has
	/// failed, it shows an alert, waits two seconds and starts again from the first, so it loops
	/// until one answers. The one exception is a failed config download in the editor or a debug
	/// Windows player, which falls back to the default server list. Only the "config" flag uses the
	/// body.
	/// </summary>
	private System.Collections.IEnumerator DownloadText(string[] aryBaseUrl, string sBundle, string sFlag)
	{
		UnityEngine.WWW www = null;
		int ii = 0;
		System.Collections.Generic.List<string> lst = new System.Collections.Generic.List<string>();
		lst.AddRange(aryBaseUrl);
		while (true)
		{
			string sUrl = lst[ii] + sBundle;
			www = VersionChecker.NewWWW(sUrl);
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				string sError = www.error;
				www.Dispose();
				if (sFlag == "config" && (UnityEngine.Application.isEditor || (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer && Config.DEBUG_WINDOWS)))
				{
					UnityEngine.Debug.LogWarning("no config");
					UIAlertView.Close();
					VersionChecker.SetDefaultServerListAndGongGao();
					break;
				}
				UnityEngine.Debug.LogError(sUrl + " " + sError);
				ii++;
				if (ii >= lst.Count)
				{
					ii = 0;
					UIAlertView.ShowAlert("提示", "无法连接服务器，请检查设备的网络");
					yield return new UnityEngine.WaitForSeconds(2f);
				}
			}
			else
			{
				UIAlertView.Close();
				string sJson = string.Empty;
				bool bError = false;
				try
				{
					if (sFlag == "config")
					{
						byte[] input = www.bytes;
						www.Dispose();
						// The body is gzip data holding UTF-8 JSON, and a leading byte order mark
						// character is cut off before it is parsed.
						sJson = System.Text.Encoding.UTF8.GetString(GZip.UnZip(input, 0, -1));
						char[] code = sJson.ToCharArray();
						if (code.Length > 0 && code[0] == '\uFEFF')
						{
							sJson = new string(code, 1, code.Length - 1);
						}
					}
				}
				catch (System.Exception e)
				{
					UnityEngine.Debug.LogException(e);
					bError = true;
				}
				// A decode failure is a version error, so the whole check runs again.
				if (bError)
				{
					VersionChecker.m_VersionError = true;
				}
				else if (sFlag == "config")
				{
					// Waits for the config to finish loading before CheckVersion starts.
					yield return base.StartCoroutine(VersionChecker.LoadConfig(this, sJson, true));
				}
				break;
			}
		}
		yield break;
	}
	/// <summary>
	/// Checks the script packages. m_LocalVersion keeps only the four script package entries from
	/// the local version file, and m_ServerVersion is rebuilt from it. The downloaded server
	/// Bundle, minus those four entries, becomes RuntimeBundle. For each remaining script package,
	/// the raw copy is saved when its recorded MD5 matches, then the package is unpacked and its
	/// unpacked file hashed; a mismatch deletes both files and counts as missing.
	/// </summary>
	private System.Collections.IEnumerator CheckVersion()
	{
		// Waits in half-second steps until Unity's cache is ready.
		while (!UnityEngine.Caching.ready)
		{
			yield return new UnityEngine.WaitForSeconds(0.5f);
		}
		VersionChecker.m_LocalVersion = null;
		string sText = VersionChecker.LoadLocalVersion();
		bool bNeedUnZipScript = true;
		Boomlagoon.JSON.JSONObject localversion = null;
		// With Config.NO_LOCALVERSION the local file is ignored, and Bundle starts empty.
		if (!Config.NO_LOCALVERSION)
		{
			if (!string.IsNullOrEmpty(sText))
			{
				localversion = Boomlagoon.JSON.JSONObject.Parse(sText);
			}
			if (localversion == null)
			{
				UnityEngine.Debug.LogWarning("local version failed " + sText);
			}
		}
		VersionChecker.m_LocalVersion = new Boomlagoon.JSON.JSONObject();
		VersionChecker.m_LocalVersion["ResInPack"] = new Boomlagoon.JSON.JSONObject();
		VersionChecker.m_LocalVersion["RuntimeBundle"] = new Boomlagoon.JSON.JSONObject();
		// The four keys are the zipped info and data packages plus a "_32" variant of each.
		string scriptinfo = Config.SCRIPT_INFO_FILE + "_zip";
		string scriptdata = Config.SCRIPT_FILE + "_zip";
		string scriptinfo32 = scriptinfo + "_32";
		string scriptdata32 = scriptdata + "_32";
		if (localversion != null)
		{
			Boomlagoon.JSON.JSONObject bundle = localversion["Bundle"].Obj;
			Boomlagoon.JSON.JSONObject localbundle = new Boomlagoon.JSON.JSONObject();
			if (bundle.ContainsKey(scriptinfo))
			{
				localbundle[scriptinfo] = bundle[scriptinfo].Str;
			}
			if (bundle.ContainsKey(scriptdata))
			{
				localbundle[scriptdata] = bundle[scriptdata].Str;
			}
			if (bundle.ContainsKey(scriptinfo32))
			{
				localbundle[scriptinfo32] = bundle[scriptinfo32].Str;
			}
			if (bundle.ContainsKey(scriptdata32))
			{
				localbundle[scriptdata32] = bundle[scriptdata32].Str;
			}
			VersionChecker.m_LocalVersion["Bundle"] = localbundle;
		}
		else
		{
			VersionChecker.m_LocalVersion["Bundle"] = new Boomlagoon.JSON.JSONObject();
		}
		// The downloaded server version is held here before m_ServerVersion is replaced.
		Boomlagoon.JSON.JSONObject realSrvVer = VersionChecker.m_ServerVersion;
		VersionChecker.m_ServerVersion = new Boomlagoon.JSON.JSONObject(VersionChecker.m_LocalVersion);
		if (!VersionChecker.m_ServerVersion.ContainsKey("Bundle"))
		{
			VersionChecker.m_ServerVersion["Bundle"] = new Boomlagoon.JSON.JSONObject();
		}
		if (!VersionChecker.m_ServerVersion.ContainsKey("RuntimeBundle"))
		{
			VersionChecker.m_ServerVersion["RuntimeBundle"] = new Boomlagoon.JSON.JSONObject();
		}
		if (!VersionChecker.m_ServerVersion.ContainsKey("ResInPack"))
		{
			VersionChecker.m_ServerVersion["ResInPack"] = new Boomlagoon.JSON.JSONObject();
		}
		if (realSrvVer != null && realSrvVer.ContainsKey("Bundle"))
		{
			Boomlagoon.JSON.JSONObject realSrvBundle = realSrvVer["Bundle"].Obj;
			if (realSrvBundle.ContainsKey(scriptinfo))
			{
				realSrvBundle.Remove(scriptinfo);
			}
			if (realSrvBundle.ContainsKey(scriptdata))
			{
				realSrvBundle.Remove(scriptdata);
			}
			if (realSrvBundle.ContainsKey(scriptinfo32))
			{
				realSrvBundle.Remove(scriptinfo32);
			}
			if (realSrvBundle.ContainsKey(scriptdata32))
			{
				realSrvBundle.Remove(scriptdata32);
			}
			// RuntimeBundle then holds every server package except the four script ones.
			VersionChecker.m_ServerVersion["RuntimeBundle"] = realSrvBundle;
		}
		if (bNeedUnZipScript)
		{
			bool bLostRes = false;
			if (VersionChecker.m_ServerVersion.ContainsKey("Bundle"))
			{
				Boomlagoon.JSON.JSONObject lstBundle = VersionChecker.m_ServerVersion["Bundle"].Obj;
				Boomlagoon.JSON.JSONObject localBundle = VersionChecker.m_LocalVersion["Bundle"].Obj;
				foreach (System.Collections.Generic.KeyValuePair<string, Boomlagoon.JSON.JSONValue> pair in lstBundle)
				{
					string sBundle = pair.Key;
					string sMd5 = pair.Value.Str;
					// Packages without "script" in their name are not checked here.
					if (sBundle.ToLower().IndexOf("script") >= 0)
					{
						// b32 is fixed to false, so only the non-"_zip_32" packages are
						// checked.
						bool b32 = false;
						if (!b32 && sBundle.ToLower().EndsWith("_zip_32"))
						{
							continue;
						}
						if (b32 && !sBundle.ToLower().EndsWith("_zip_32"))
						{
							continue;
						}
				}
				else
				{
					continue;
				}
				string sSavePath = VersionChecker.GetSavePath(sBundle);
				if (localBundle.ContainsKey(sBundle) && localBundle[sBundle].Str == sMd5)
				{
					// Off Android, the raw copy is saved only if it exists on disk; on Android
					// SaveScript runs without that check.
					if (UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android)
					{
						string sRawPath = Config.LUA_PATCH_PATH + "/" + VersionChecker.GetSaveName(sBundle);
						if (System.IO.File.Exists(sRawPath))
						{
							yield return base.StartCoroutine(this.SaveScript(sBundle));
						}
					}
					else
					{
						yield return base.StartCoroutine(this.SaveScript(sBundle));
					}
				}
				// The hash is taken of the unpacked file. On a mismatch both files are deleted and
				// the package counts as missing.
				if (System.IO.File.Exists(sSavePath))
				{
					string sCheckPath = sSavePath;
					if (sBundle.ToLower().IndexOf("script") >= 0)
					{
						yield return base.StartCoroutine(UnZipScript(sBundle));
						sCheckPath = sSavePath.Replace("_zip", string.Empty);
					}
					string sFileMd5 = MD5Util.FileMD5(sCheckPath);
					if (sFileMd5.ToLower() == sMd5.ToLower())
					{
						continue;
					}
					if (System.IO.File.Exists(sCheckPath))
					{
						System.IO.File.Delete(sCheckPath);
					}
					if (System.IO.File.Exists(sSavePath))
					{
						System.IO.File.Delete(sSavePath);
					}
				}
				else if (UnityEngine.Application.isEditor && Config.USE_LOCAL_SCRIPT && sBundle.ToLower().IndexOf("script") >= 0)
				{
					UnityEngine.Debug.LogWarning("not exist, but use local script");
					continue;
				}
				UnityEngine.Debug.Log("资源缺失 " + sBundle);
				bLostRes = true;
				}
			}
			// Missing resources stop the check here: the alert repeats every two seconds and the
			// coroutine never returns, so StartCheck does not go on.
			if (bLostRes)
			{
				while (true)
				{
					UIAlertView.ShowAlert("提示", "资源缺失");
					yield return new UnityEngine.WaitForSeconds(2f);
				}
			}
		}
		yield break;
	}
	/// <summary>
	/// Clears the runtime-bundle flag, then runs the check.
	/// </summary>
	private System.Collections.IEnumerator Start()
	{
		RuntimeBundle.m_IsRT = false;
		yield return base.StartCoroutine(this.StartCheck());
		yield break;
	}
	/// <summary>
	/// Static state is cleared first, so a rerun after a version error starts from nothing.
	/// GetFileLock is then polled every two seconds.
	/// </summary>
	public System.Collections.IEnumerator StartCheck()
	{
		VersionChecker.m_LocalVersion = null;
		VersionChecker.m_ServerList = null;
		VersionChecker.m_ServerVersion = null;
		VersionChecker.m_GongGao = null;
		VersionChecker.m_VersionHash = string.Empty;
		VersionChecker.m_ServerListHash = string.Empty;
		VersionChecker.m_GongGaoHash = string.Empty;
		VersionChecker.m_UnpackBundle.Clear();
		VersionChecker.m_UnpackBundleOK.Clear();
		VersionChecker.m_DownloadOK.Clear();
		VersionChecker.m_NeedDownload.Clear();
		VersionChecker.m_VersionError = false;
		Config.THE_UPDATE_URL = null;
		Unpacker.m_TolUnpacker = 0;
		while (!VersionChecker2.GetFileLock())
		{
			yield return new UnityEngine.WaitForSeconds(2f);
		}
		yield return base.StartCoroutine(this.DownloadText(Config.PATCH_URL_LIST, Config.CONFIG_FILE, "config"));
		yield return base.StartCoroutine(this.CheckVersion());
		// After the check, the Lua state is released and unused assets and memory are freed before
		// Lua is used again.
		if (LuaProxy.HasInstance())
		{
			LuaProxy.GetInstance().Release();
		}
		UnityEngine.Resources.UnloadUnusedAssets();
		System.GC.Collect();
		if (!VersionChecker.m_VersionError)
		{
			VersionChecker2.ReleaseFileLock();
			UnityEngine.Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.Low;
			LuaProxy proxy = LuaProxy.GetInstance();
			proxy.CallFunction0("libs.resmgr.OnVersionCheck2");
			VersionChecker2.HideMainTip();
		}
		else
		{
			UnityEngine.Debug.Log("recheck version2");
			// Destroying this component and adding a fresh one runs Start again, so the check
			// repeats until it ends without a version error.
			UnityEngine.Object.Destroy(this);
			base.gameObject.AddComponent<VersionChecker2>();
		}
		yield break;
	}
	public static void HideMainTip()
	{
		VersionChecker.HideMainTip();
	}
}
