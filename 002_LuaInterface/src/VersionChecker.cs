/// <summary>
/// Startup component: fetches the config, compares the local and server versions, unpacks and
/// downloads the bundles that are needed, verifies them and the script packages, then hands control
/// to the script layer. Its static members hold the version state that the rest of the game reads.
/// </summary>
public class VersionChecker : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// The version file shipped with the app, in StreamingAssets (on Android read through the
	/// activity's assets). It lists the bundles the app carries, in the server version's form.
	/// </summary>
	public static string LOCAL_VERSION_FILE = "version.json";
	/// <summary>
	/// At most this many Unpackers copy bundles out of StreamingAssets at the same time.
	/// </summary>
	public static int MAX_UNPACKER = 4;
	/// <summary>
	/// The server version: "Bundle" (bundle name to MD5) checked at startup, "RuntimeBundle" (bundle
	/// name to MD5) fetched while playing, "ResInPack" (resource path to the bundle holding it).
	/// </summary>
	public static Boomlagoon.JSON.JSONObject m_ServerVersion;
	/// <summary>
	/// The version the app shipped with, of the same form. Its "Bundle" entries are in StreamingAssets.
	/// </summary>
	public static Boomlagoon.JSON.JSONObject m_LocalVersion;
	/// <summary>
	/// Server list and notice as the server sent them; the script layer reads them.
	/// </summary>
	public static string m_ServerList;
	public static string m_GongGao;
	/// <summary>
	/// MD5s, from the config, of the version, server list and notice files now loaded, so a config
	/// that names the same file again does not fetch it again.
	/// </summary>
	public static string m_VersionHash = string.Empty;
	public static string m_ServerListHash = string.Empty;
	public static string m_GongGaoHash = string.Empty;
	public static System.Collections.Generic.List<string> m_UnpackBundle = new System.Collections.Generic.List<string>();
	public static System.Collections.Generic.List<string> m_UnpackBundleOK = new System.Collections.Generic.List<string>();
	public static System.Collections.Generic.List<string> m_NeedDownload = new System.Collections.Generic.List<string>();
	public static System.Collections.Generic.List<string> m_DownloadOK = new System.Collections.Generic.List<string>();
	/// <summary>
	/// Set by any failed step of the check (config, version, unpack, download, MD5); the check then
	/// runs again on a fresh component.
	/// </summary>
	public static bool m_VersionError = false;
	/// <summary>
	/// When on, downloads skip a mirror that has failed 3 or more times.
	/// </summary>
	public static bool m_EnableCDNBakCheck = false;
	private static System.Collections.Generic.Dictionary<string, int> m_UrlFailedTimes = new System.Collections.Generic.Dictionary<string, int>();
	private static VersionChecker m_Instance;
	public UILoadingTip m_MainTip;                  // 加载提示
	private void Awake()
	{
		VersionChecker.m_Instance = this;
	}
	private void OnDestroy()
	{
		if (VersionChecker.m_Instance == this)
		{
			VersionChecker.m_Instance = null;
		}
	}
	/// <summary>
	/// The bundle's MD5 in the server version, looked up in "Bundle" and then "RuntimeBundle"; empty
	/// when there is no server version or it does not list the bundle.
	/// </summary>
	public static string GetHash(string sBundle)
	{
		if (VersionChecker.m_ServerVersion == null)
		{
			return string.Empty;
		}
		string[] aryKey = new string[] { "Bundle", "RuntimeBundle" };
		for (int i = 0; i < aryKey.Length; i++)
		{
			if (VersionChecker.m_ServerVersion.ContainsKey(aryKey[i]))
			{
				Boomlagoon.JSON.JSONObject lstBundle = VersionChecker.m_ServerVersion[aryKey[i]].Obj;
				if (lstBundle != null && lstBundle.ContainsKey(sBundle))
				{
					return lstBundle[sBundle].Str;
				}
			}
		}
		return string.Empty;
	}
	/// <summary>
	/// The file name of a bundle on the server, in StreamingAssets and in the save folder: the name
	/// followed by its MD5, e.g. "script_info_zip" becomes "script_info_zip_0cc175b9...". A new
	/// version is a new file, so a saved file is always the version the server lists. Empty for a
	/// bundle the server version does not list.
	/// </summary>
	public static string GetSaveName(string sBundle)
	{
		string sHash = VersionChecker.GetHash(sBundle);
		if (string.IsNullOrEmpty(sHash))
		{
			return string.Empty;
		}
		return sBundle + "_" + sHash;
	}
	public static string GetSavePath(string sBundle)
	{
		string sSaveName = VersionChecker.GetSaveName(sBundle);
		if (string.IsNullOrEmpty(sSaveName))
		{
			return string.Empty;
		}
		return Config.SAVE_PATH + sSaveName;
	}
	/// <summary>
	/// True when the app ships the bundle, i.e. the local version lists it; the check unpacks such a
	/// bundle to its save path when the server lists the same MD5.
	/// </summary>
	public static bool IsStreamingAssetsHasBundle(string sBundle)
	{
		if (VersionChecker.m_LocalVersion == null || !VersionChecker.m_LocalVersion.ContainsKey("Bundle"))
		{
			return false;
		}
		return VersionChecker.m_LocalVersion["Bundle"].Obj.ContainsKey(sBundle);
	}
	public static UnityEngine.WWW NewWWW(string sUrl)
	{
		UnityEngine.WWW www = new UnityEngine.WWW(sUrl);
		return www;
	}
	public static int GetUrlFailedTimes(string sBaseUrl)
	{
		if (!VersionChecker.m_UrlFailedTimes.ContainsKey(sBaseUrl))
		{
			return 0;
		}
		return VersionChecker.m_UrlFailedTimes[sBaseUrl];
	}
	public static void AddUrlFailedTimes(string sBaseUrl, int iTimes)
	{
		VersionChecker.m_UrlFailedTimes[sBaseUrl] = VersionChecker.GetUrlFailedTimes(sBaseUrl) + iTimes;
	}
	/// <summary>
	/// Shows the step and its progress, e.g. "下载资源 45%", on the loading tip if the scene gave one.
	/// </summary>
	public static void SetProgress(string sLabel, float fProgress)
	{
		if (VersionChecker.m_Instance == null || VersionChecker.m_Instance.m_MainTip == null)
		{
			return;
		}
		int iPercent = (int)(UnityEngine.Mathf.Clamp01(fProgress) * 100f);
		VersionChecker.m_Instance.m_MainTip.SetText(sLabel + " " + iPercent + "%");
	}
	public static void HideMainTip()
	{
		if (VersionChecker.m_Instance == null || VersionChecker.m_Instance.m_MainTip == null)
		{
			return;
		}
		VersionChecker.m_Instance.m_MainTip.SetEnable(false);
	}
	/// <summary>
	/// Used when there is no config (editor only): no servers and no notice.
	/// </summary>
	public static void SetDefaultServerListAndGongGao()
	{
		VersionChecker.m_ServerList = string.Empty;
		VersionChecker.m_GongGao = string.Empty;
		VersionChecker.m_ServerListHash = string.Empty;
		VersionChecker.m_GongGaoHash = string.Empty;
	}
	/// <summary>
	/// The text of the app's version file, or an empty string when the app ships none. A leading
	/// BOM is removed.
	/// </summary>
	public static string LoadLocalVersion()
	{
		byte[] bs = null;
		try
		{
			if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
			{
				bs = ResourceLoader.LoadFromAssets(VersionChecker.LOCAL_VERSION_FILE);
			}
			else
			{
				string sPath = UnityEngine.Application.streamingAssetsPath + "/" + VersionChecker.LOCAL_VERSION_FILE;
				if (System.IO.File.Exists(sPath))
				{
					bs = System.IO.File.ReadAllBytes(sPath);
				}
			}
		}
		catch (System.Exception e)
		{
			UnityEngine.Debug.LogException(e);
		}
		if (bs == null || bs.Length == 0)
		{
			return string.Empty;
		}
		return VersionChecker.RemoveBOM(System.Text.Encoding.UTF8.GetString(bs));
	}
	private static string RemoveBOM(string sText)
	{
		char[] code = sText.ToCharArray();
		if (code.Length > 0 && code[0] == '\uFEFF')
		{
			return new string(code, 1, code.Length - 1);
		}
		return sText;
	}
	/// <summary>
	/// Loads the config: {"Version": md5, "ServerList": md5, "GongGao": md5}, and "UpdateUrl" when
	/// updates come from another server. Each md5 names a gzipped file in the patch folder, e.g.
	/// "version_" + md5 + ".gz", fetched only when it is not the one already loaded. The version is
	/// taken only at startup, so a refresh while playing changes the server list and notice alone.
	/// </summary>
	public static System.Collections.IEnumerator LoadConfig(UnityEngine.MonoBehaviour owner, string sJson, bool bStartup)
	{
		Boomlagoon.JSON.JSONObject config = Boomlagoon.JSON.JSONObject.Parse(sJson);
		if (config == null)
		{
			UnityEngine.Debug.LogError("config failed " + sJson);
			if (bStartup)
			{
				VersionChecker.m_VersionError = true;
			}
			yield break;
		}
		if (config.ContainsKey("UpdateUrl") && !string.IsNullOrEmpty(config["UpdateUrl"].Str))
		{
			Config.THE_UPDATE_URL = config["UpdateUrl"].Str;
		}
		string sText = null;
		if (bStartup && config.ContainsKey("Version"))
		{
			string sHash = config["Version"].Str;
			if (VersionChecker.m_ServerVersion == null || sHash != VersionChecker.m_VersionHash)
			{
				yield return owner.StartCoroutine(VersionChecker.DownloadGZipText("version", sHash, delegate(string s)
				{
					sText = s;
				}));
				Boomlagoon.JSON.JSONObject version = Boomlagoon.JSON.JSONObject.Parse(sText);
				if (version != null)
				{
					VersionChecker.m_ServerVersion = version;
					VersionChecker.m_VersionHash = sHash;
				}
				else
				{
					UnityEngine.Debug.LogError("server version failed " + sHash);
					VersionChecker.m_VersionError = true;
				}
			}
		}
		if (config.ContainsKey("ServerList"))
		{
			string sHash = config["ServerList"].Str;
			if (VersionChecker.m_ServerList == null || sHash != VersionChecker.m_ServerListHash)
			{
				sText = null;
				yield return owner.StartCoroutine(VersionChecker.DownloadGZipText("serverlist", sHash, delegate(string s)
				{
					sText = s;
				}));
				if (sText != null)
				{
					VersionChecker.m_ServerList = sText;
					VersionChecker.m_ServerListHash = sHash;
				}
			}
		}
		if (config.ContainsKey("GongGao"))
		{
			string sHash = config["GongGao"].Str;
			if (VersionChecker.m_GongGao == null || sHash != VersionChecker.m_GongGaoHash)
			{
				sText = null;
				yield return owner.StartCoroutine(VersionChecker.DownloadGZipText("gonggao", sHash, delegate(string s)
				{
					sText = s;
				}));
				if (sText != null)
				{
					VersionChecker.m_GongGao = sText;
					VersionChecker.m_GongGaoHash = sHash;
				}
			}
		}
		yield break;
	}
	/// <summary>
	/// Fetches sName + "_" + sHash + ".gz" from each patch folder in turn and passes the unzipped
	/// text to callback, or null after every folder failed and the alert has been shown for two
	/// seconds.
	/// </summary>
	private static System.Collections.IEnumerator DownloadGZipText(string sName, string sHash, System.Action<string> callback)
	{
		string[] aryBaseUrl = Config.PATCH_URL_LIST;
		for (int ii = 0; ii < aryBaseUrl.Length; ii++)
		{
			string sUrl = aryBaseUrl[ii] + sName + "_" + sHash + ".gz";
			UnityEngine.WWW www = VersionChecker.NewWWW(sUrl);
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				UnityEngine.Debug.LogError(sUrl + " " + www.error);
				www.Dispose();
				continue;
			}
			string sText = null;
			try
			{
				sText = VersionChecker.RemoveBOM(System.Text.Encoding.UTF8.GetString(GZip.UnZip(www.bytes, 0, -1)));
			}
			catch (System.Exception e)
			{
				UnityEngine.Debug.LogException(e);
			}
			www.Dispose();
			if (sText != null)
			{
				UIAlertView.Close();
				callback(sText);
				yield break;
			}
		}
		UIAlertView.ShowAlert("提示", "无法连接服务器，请检查设备的网络");
		yield return new UnityEngine.WaitForSeconds(2f);
		callback(null);
		yield break;
	}
	/// <summary>
	/// Tries each base URL in turn and wraps back to the first after showing an alert, so it only
	/// returns after a success or the editor config fallback.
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
				// Only in the editor, or on a Windows debug build, does a config failure fall back
				// to the default server list instead of retrying.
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
						sJson = VersionChecker.RemoveBOM(System.Text.Encoding.UTF8.GetString(GZip.UnZip(input, 0, -1)));
					}
				}
				catch (System.Exception e)
				{
					UnityEngine.Debug.LogException(e);
					bError = true;
				}
				// An undecodable config is a version error, so the whole check runs again.
				if (bError)
				{
					VersionChecker.m_VersionError = true;
				}
				else if (sFlag == "config")
				{
					UnityEngine.Debug.Log("config " + sUrl);
					yield return base.StartCoroutine(VersionChecker.LoadConfig(this, sJson, true));
				}
				break;
			}
		}
		yield break;
	}
	/// <summary>
	/// Reads the local version and sorts every server "Bundle" entry: a saved one is kept (a saved
	/// script package is unzipped if needed and its unzipped file's MD5 checked), one the app ships
	/// with the same MD5 goes to m_UnpackBundle, and any other to m_NeedDownload.
	/// </summary>
	private System.Collections.IEnumerator CheckVersion()
	{
		// The caching system must be ready before local versions are read.
		while (!UnityEngine.Caching.ready)
		{
			yield return new UnityEngine.WaitForSeconds(0.5f);
		}
		VersionChecker.m_LocalVersion = null;
		string sText = VersionChecker.LoadLocalVersion();
		Boomlagoon.JSON.JSONObject localversion = null;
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
		if (localversion == null)
		{
			localversion = new Boomlagoon.JSON.JSONObject();
		}
		VersionChecker.m_LocalVersion = localversion;
		// Without a config (the editor fallback) the server version is the local one, so only what
		// the app ships is used.
		if (VersionChecker.m_ServerVersion == null)
		{
			VersionChecker.m_ServerVersion = new Boomlagoon.JSON.JSONObject(VersionChecker.m_LocalVersion);
		}
		string[] aryKey = new string[] { "Bundle", "RuntimeBundle", "ResInPack" };
		for (int i = 0; i < aryKey.Length; i++)
		{
			if (!VersionChecker.m_LocalVersion.ContainsKey(aryKey[i]))
			{
				VersionChecker.m_LocalVersion[aryKey[i]] = new Boomlagoon.JSON.JSONObject();
			}
			if (!VersionChecker.m_ServerVersion.ContainsKey(aryKey[i]))
			{
				VersionChecker.m_ServerVersion[aryKey[i]] = new Boomlagoon.JSON.JSONObject();
			}
		}
		Boomlagoon.JSON.JSONObject lstBundle = VersionChecker.m_ServerVersion["Bundle"].Obj;
		Boomlagoon.JSON.JSONObject localBundle = VersionChecker.m_LocalVersion["Bundle"].Obj;
		foreach (System.Collections.Generic.KeyValuePair<string, Boomlagoon.JSON.JSONValue> pair in lstBundle)
		{
			string sBundle = pair.Key;
			string sMd5 = pair.Value.Str;
			string sSavePath = VersionChecker.GetSavePath(sBundle);
			if (System.IO.File.Exists(sSavePath))
			{
				// The save name carries the MD5, so a saved bundle is the listed one. Script packages
				// are checked on every start, on the unpacked file, as the script layer reads it.
				if (sBundle.ToLower().IndexOf("script") < 0)
				{
					continue;
				}
				yield return base.StartCoroutine(VersionChecker2.UnZipScript(sBundle));
				string sCheckPath = sSavePath.Replace("_zip", string.Empty);
				if (System.IO.File.Exists(sCheckPath) && MD5Util.FileMD5(sCheckPath).ToLower() == sMd5.ToLower())
				{
					continue;
				}
				UnityEngine.Debug.Log("md5 mismatch " + sCheckPath);
				VersionChecker.DeleteBundle(sBundle);
			}
			if (localBundle.ContainsKey(sBundle) && localBundle[sBundle].Str == sMd5)
			{
				VersionChecker.m_UnpackBundle.Add(sBundle);
			}
			else
			{
				VersionChecker.m_NeedDownload.Add(sBundle);
			}
		}
		UnityEngine.Debug.Log("version " + VersionChecker.m_VersionHash + " unpack " + VersionChecker.m_UnpackBundle.Count + " download " + VersionChecker.m_NeedDownload.Count);
		yield break;
	}
	/// <summary>
	/// Runs one Downloader over m_NeedDownload and Unpackers over m_UnpackBundle side by side until
	/// all are done or one fails, then checks the MD5 of every file they saved.
	/// </summary>
	private System.Collections.IEnumerator UpdateBundle()
	{
		UnityEngine.GameObject goDownloader = null;
		System.Collections.Generic.List<UnityEngine.GameObject> lstUnpacker = new System.Collections.Generic.List<UnityEngine.GameObject>();
		if (VersionChecker.m_NeedDownload.Count > 0)
		{
			goDownloader = new UnityEngine.GameObject("Downloader");
			goDownloader.AddComponent<Downloader>();
		}
		foreach (string sBundle in VersionChecker.m_UnpackBundle)
		{
			while (Unpacker.m_TolUnpacker >= VersionChecker.MAX_UNPACKER && !VersionChecker.m_VersionError)
			{
				yield return null;
			}
			if (VersionChecker.m_VersionError)
			{
				break;
			}
			UnityEngine.GameObject go = new UnityEngine.GameObject("Unpacker");
			Unpacker unpacker = go.AddComponent<Unpacker>();
			lstUnpacker.Add(go);
			Unpacker.m_TolUnpacker++;
			unpacker.StartCoroutine(Unpacker.UnpackAssetBundle(unpacker, sBundle));
		}
		while (!VersionChecker.m_VersionError && (VersionChecker.m_DownloadOK.Count < VersionChecker.m_NeedDownload.Count || VersionChecker.m_UnpackBundleOK.Count < VersionChecker.m_UnpackBundle.Count))
		{
			yield return null;
		}
		if (VersionChecker.m_VersionError)
		{
			// The workers still running are stopped, so none of them touches the lists that the
			// next check clears.
			if (goDownloader != null)
			{
				UnityEngine.Object.Destroy(goDownloader);
			}
			for (int i = 0; i < lstUnpacker.Count; i++)
			{
				if (lstUnpacker[i] != null)
				{
					UnityEngine.Object.Destroy(lstUnpacker[i]);
				}
			}
			yield break;
		}
		System.Collections.Generic.List<string> lstCheck = new System.Collections.Generic.List<string>(VersionChecker.m_NeedDownload);
		lstCheck.AddRange(VersionChecker.m_UnpackBundle);
		for (int i = 0; i < lstCheck.Count; i++)
		{
			string sBundle = lstCheck[i];
			string sCheckPath = VersionChecker.GetSavePath(sBundle);
			if (sBundle.ToLower().IndexOf("script") >= 0)
			{
				sCheckPath = sCheckPath.Replace("_zip", string.Empty);
			}
			if (System.IO.File.Exists(sCheckPath) && MD5Util.FileMD5(sCheckPath).ToLower() == VersionChecker.GetHash(sBundle).ToLower())
			{
				continue;
			}
			// A bad file is deleted, so the next check fetches it again.
			UnityEngine.Debug.LogError("md5 mismatch " + sBundle + " " + sCheckPath);
			VersionChecker.DeleteBundle(sBundle);
			VersionChecker.m_VersionError = true;
		}
		if (!VersionChecker.m_VersionError && lstCheck.Count > 0)
		{
			UnityEngine.Debug.Log("bundles ok " + lstCheck.Count);
		}
		yield break;
	}
	/// <summary>
	/// Deletes a saved bundle and, for a script package, its unpacked file.
	/// </summary>
	private static void DeleteBundle(string sBundle)
	{
		string sSavePath = VersionChecker.GetSavePath(sBundle);
		string sUnZipPath = sSavePath.Replace("_zip", string.Empty);
		try
		{
			if (System.IO.File.Exists(sUnZipPath))
			{
				System.IO.File.Delete(sUnZipPath);
			}
			if (System.IO.File.Exists(sSavePath))
			{
				System.IO.File.Delete(sSavePath);
			}
		}
		catch (System.Exception e)
		{
			UnityEngine.Debug.LogException(e);
		}
	}
	private System.Collections.IEnumerator Start()
	{
		RuntimeBundle.m_IsRT = true;
		yield return base.StartCoroutine(this.StartCheck());
		yield break;
	}
	/// <summary>
	/// Resets all shared version state first, because a failed check re-runs this on a fresh
	/// component.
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
		yield return base.StartCoroutine(this.DownloadText(Config.PATCH_URL_LIST, Config.CONFIG_FILE, "config"));
		if (!VersionChecker.m_VersionError)
		{
			yield return base.StartCoroutine(this.CheckVersion());
		}
		if (!VersionChecker.m_VersionError)
		{
			yield return base.StartCoroutine(this.UpdateBundle());
		}
		// The existing script VM is released before the handover, and unused assets are then
		// freed.
		if (LuaProxy.HasInstance())
		{
			LuaProxy.GetInstance().Release();
		}
		UnityEngine.Resources.UnloadUnusedAssets();
		System.GC.Collect();
		if (!VersionChecker.m_VersionError)
		{
			UnityEngine.Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.Low;
			LuaProxy proxy = LuaProxy.GetInstance();
			proxy.CallFunction0("libs.resmgr.OnVersionCheck");
			VersionChecker.HideMainTip();
		}
		else
		{
			UnityEngine.Debug.Log("recheck version");
			yield return new UnityEngine.WaitForSeconds(2f);
			// On a version error this component destroys itself and adds a new one, whose Start
			// runs the whole check again; the scene's tip is handed on.
			UnityEngine.Object.Destroy(this);
			VersionChecker checker = base.gameObject.AddComponent<VersionChecker>();
			checker.m_MainTip = this.m_MainTip;
		}
		yield break;
	}
}
