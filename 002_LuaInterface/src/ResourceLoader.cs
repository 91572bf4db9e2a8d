/*
 * Loads game resources on Unity's main thread, either from the Resources folder or from asset
 * bundle files on disk, and downloads missing bundles from a list of patch base URLs first.
 * AddLoader maps a path to its bundle key with InPack and groups every request for one key into a
 * single loader GameObject kept in m_Loading. The loader's Start runs AsyncLoad or AsyncLoadScene,
 * which download, read the file in chunks, create the bundle from memory, load objects by guessed
 * type, then call per-path callbacks and DestroySelf. Static caches, reference counts and three
 * concurrency counters are shared by all loaders, and Release returns every counter slot a loader
 * took. LoadImmediate is a synchronous path that can take over a pending loader and replay its
 * callbacks.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
using System.Net;
using System.Text;
using Boomlagoon.JSON;
using System.Runtime.InteropServices;
using ThreadPriority = UnityEngine.ThreadPriority;

//全局的资源载入类
// 非线程安全的，加载资源必须从主线程发起和回调。
public class ResourceLoader : MonoBehaviour
{
	/// <summary>
	/// Prefix for loader GameObject names built in RealAddLoader, where slashes in the bundle key
	/// become underscores; key "a/b" gives "ResourceLoader_a_b".
	/// </summary>
	public static string GLOBAL_LOADER_OBJECT = "ResourceLoader";

	/// <summary>
	/// Active loaders keyed by bundle key, the result of InPack. Stays null until RealAddLoader
	/// creates it; Release removes a loader's entry and StopAllAsyncLoad clears it.
	/// </summary>
	public static Dictionary<string, ResourceLoader> m_Loading;

	/// <summary>
	/// Receives the requested path and the loaded object; scene loads and runtime_download entries
	/// pass null as the object.
	/// </summary>
	public delegate void OnFinishCallback (string sResPath, object res);

	/// <summary>
	/// Receives the requested path and a text describing why loading failed.
	/// </summary>
	public delegate void OnFailedCallback (string sResPath, string sError);

	//配置参数区
	public static bool m_UnloadBundleAssets = false;
	/// <summary>
	/// Cap on bundles being created at once; AsyncLoad waits while m_UseAssetBundleAmount is at or
	/// above it, except for loaders with m_IsUnlimitDownload.
	/// </summary>
	public static int m_MaxAssetBundleCanUse = 15;
	public static int m_UseAssetBundleAmount = 0;
	/// <summary>
	/// Cap on object loads at once, enforced by both GuessAsyncLoadObject coroutines against
	/// m_UseAsyncLoadAmount.
	/// </summary>
	public static int m_MaxAsyncLoadCanUse = 10;
	public static int m_UseAsyncLoadAmount = 0;
	/// <summary>
	/// Cap on downloads at once, enforced in AsyncLoad and AsyncLoadScene against
	/// m_UseDownloadAmount.
	/// </summary>
	public static int m_MaxCanDownload = 25;
	public static int m_UseDownloadAmount = 0;
	public static int m_AsyncLoadFrame = -1; //-1,0,1,2,3...
	/// <summary>
	/// When true, object and bundle requests start with allowSceneActivation off, and the wait
	/// loops switch it on once progress reaches 0.9.
	/// </summary>
	public static bool m_ObjectBackgroundLoad = true;
	/// <summary>
	/// Same switch as m_ObjectBackgroundLoad, but for scene loads and for bundles whose key passes
	/// IsScenePath.
	/// </summary>
	public static bool m_SceneBackgroundLoad = false;
	/// <summary>
	/// When true, LoadImmediate destroys a pending loader for the same bundle if its file already
	/// exists, and replays that loader's callbacks with synchronous results.
	/// </summary>
	public static bool m_CheckAsyncLoad = true; // crossing scene for one loader,may happen down loading,loading

	/// <summary>
	/// Bytes read per frame in AsyncLoadFSAssetBundle; 32 * 1024 is 32768. A negative value
	/// switches to reading the file in fifths.
	/// </summary>
	public static int m_AssetBundleLoadPerBytes = 32 * 1024;
	/// <summary>
	/// Seconds a WWW download may run before DownloadAssetBundle treats it as "time out"; 600 is
	/// ten minutes.
	/// </summary>
	public static float m_TimeoutLimit = 600.0f;
	/// <summary>
	/// Selects the threaded HTTP download outside the editor, or in the editor when
	/// Config.DEBUG_EDITOR is set; otherwise WWW is used.
	/// </summary>
	public static bool m_IsUseHttpDownload = true;

	//资源数据区
	public static AssetBundle m_ShaderBundle = null;
	/// <summary>
	/// Loaded bundles keyed by bundle key. LoadImmediate, AsyncLoadFSAssetBundle and Release fill
	/// it; CleanupAssetBundle, AsyncLoadScene and RemoveAsyncLoadAssetBundle drop entries.
	/// </summary>
	public static Dictionary<string, AssetBundle> m_AsyncLoadAssetBundle = new Dictionary<string, AssetBundle> ();
	/// <summary>
	/// In-flight CreateFromMemory requests keyed by bundle key, so LoadImmediate and Release can
	/// take a finished bundle from a request another loader started.
	/// </summary>
	public static Dictionary<string, AssetBundleCreateRequest> m_AsyncRequest = new Dictionary<string, AssetBundleCreateRequest> ();
	/// <summary>
	/// Reference counts per bundle key; CleanupAssetBundle keeps any bundle whose count is 1 or
	/// more.
	/// </summary>
	public static Dictionary<string, int> m_AssetBundleCnt = new Dictionary<string, int> ();
	/// <summary>
	/// Substrings; a loader whose first path contains any of them skips and does not count against
	/// all three concurrency caps. AddUnlimitDownloadKey keeps at most 10.
	/// </summary>
	public static List<string> m_UnlimitDownloadKey = new List<string> ();
	/// <summary>
	/// Substring-to-priority table read once when a loader is created, to set its m_Priority.
	/// </summary>
	public static Dictionary<string, ThreadPriority> m_ThreadPriorityKey = new Dictionary<string, ThreadPriority> ();
	/// <summary>
	/// Comma-separated base URLs; when non-empty it replaces Config.PATCH_URL_LIST in both download
	/// coroutines.
	/// </summary>
	public static string m_PatchUrl = string.Empty;
	/// <summary>
	/// Queue of bundle keys for background runtime download; the head entry is the one currently in
	/// progress.
	/// </summary>
	public static List<string> m_RuntimeAllList = new List<string> ();

	//本组件实例
	public List<object> m_Res = new List<object> ();
	public List<string> m_Path = new List<string> ();
	/// <summary>
	/// Bundle key this loader serves and its key in m_Loading; all paths in m_Path resolve to it.
	/// </summary>
	public string m_ResInPath;
	/// <summary>
	/// Handles returned by RealAddLoader mapped to whether the caller still wants the result;
	/// SetState destroys the loader when every value is false.
	/// </summary>
	public Dictionary<string, bool> m_State = new Dictionary<string, bool> ();
	private List<OnFinishCallback> m_OnFinish = new List<OnFinishCallback> ();
	private List<OnFailedCallback> m_OnFailed = new List<OnFailedCallback> ();

	/// <summary>
	/// Open while a bundle file is read in chunks, so Release can close it if the coroutine is
	/// stopped mid-read.
	/// </summary>
	public FileStream m_FS = null;
	/// <summary>
	/// These three flags record which concurrency slot this loader holds, so Release gives back
	/// exactly the slots that were taken.
	/// </summary>
	public bool m_AsyncLoading = false;
	public bool m_AssetBundleLoading = false;
	public bool m_Downloading = false;
	/// <summary>
	/// Download progress from 0 to 100, written by either download path; in the HTTP path a
	/// background thread writes it.
	/// </summary>
	public int m_DownloadProgress = 0;
	/// <summary>
	/// Fixed when the loader is created; when true, no cap is waited for and no counter is changed.
	/// </summary>
	public bool m_IsUnlimitDownload = false;
	/// <summary>
	/// Set from CheckThreadPriorityPath. Normal and High map to request priority 1 and 2 and to
	/// larger decompress speed flags, and every other value maps to 0.
	/// </summary>
	public ThreadPriority m_Priority;

	/// <summary>
	/// Current WWW download; SetThreadProrityByKey and ResetThreadProrityByKey change its thread
	/// priority while it runs.
	/// </summary>
	public WWW m_WWW = null;
	/// <summary>
	/// The scene, bundle and object operations are kept so ActiveAllLoader can force
	/// allowSceneActivation on them from outside.
	/// </summary>
	public AsyncOperation m_SceneAsyncOp = null;
	public AsyncOperation m_AssetBundleOp = null;
	public AsyncOperation m_ObjectOp = null;

	/// <summary>
	/// The HTTP fields are written by the download thread and released by HttpDownloadCleanup, on
	/// that thread or from Release when no thread is running.
	/// </summary>
	public HttpWebRequest m_Http = null;
	public string m_DownloadUrl = string.Empty;
	public FileStream m_DownloadTmpFile = null;
	public HttpWebResponse m_HttpDownloadResponse = null;
	public Stream m_HttpDownloadStream = null;
	/// <summary>
	/// True means no download thread is running. HttpDownloadAssetBundle clears it before starting
	/// the thread, Release sets it to tell the thread to stop, and the thread sets it when every URL
	/// has failed.
	/// </summary>
	public bool m_HttpStop = true;

	/// <summary>
	/// Makes Release run only once, since DestroySelf calls it and the later OnDestroy calls it
	/// again; it also tells running coroutines to stop writing m_Res.
	/// </summary>
	public bool m_Released = false;

	/// <summary>
	/// m_CheckTypes gives the fallback order used when a guessed type fails: GameObject, Texture,
	/// AudioClip, then Font.
	/// </summary>
	public static Type GAMEOBJECT_TYPE = typeof(GameObject);
	public static Type TEXTURE_TYPE = typeof(Texture);
	public static Type AUDIO_TYPE = typeof(AudioClip);
	public static Type FONT_TYPE = typeof(Font);
	public static List<Type> m_CheckTypes = new List<Type> (new Type[] { GAMEOBJECT_TYPE, TEXTURE_TYPE, AUDIO_TYPE, FONT_TYPE });

	/// <summary>
	/// Adds iCnt to the count under the bundle key, but only when the bundle comes from a save
	/// path: the version matches and StreamingAssets has it, or the version differs. A current
	/// bundle missing from StreamingAssets loads from Resources and is not counted; an empty save
	/// path also skips counting.
	/// </summary>
	public static void AddAssetBundleRef (string sPath, int iCnt)
	{
		string packPath = InPack (sPath);
		string sSavePath = string.Empty;
		bool bIsCurrentVersion = IsCurrentVersion (sPath);
		bool bIsStreamingAssetsHasBundle = VersionChecker.IsStreamingAssetsHasBundle (packPath);
		if (bIsCurrentVersion && bIsStreamingAssetsHasBundle) {
			sSavePath = VersionChecker.GetSavePath (packPath);
		} else if (!bIsCurrentVersion) {
			sSavePath = VersionChecker.GetSavePath (packPath);
		}
		if (string.IsNullOrEmpty (sSavePath)) {
			return;
		}
		if (!m_AssetBundleCnt.ContainsKey (packPath)) {
			m_AssetBundleCnt [packPath] = iCnt;
		} else {
			m_AssetBundleCnt [packPath] += iCnt;
		}
	}

	/// <summary>
	/// Subtracts iCnt and returns the remaining count, removing the entry once it is 0 or below; a
	/// key with no entry returns 0. For example, count 2 minus 3 returns -1 and the entry is gone.
	/// </summary>
	public static int SubAssetBundleRef (string sPath, int iCnt)
	{
		string packPath = InPack (sPath);
		string sSavePath = string.Empty;
		bool bIsCurrentVersion = IsCurrentVersion (sPath);
		bool bIsStreamingAssetsHasBundle = VersionChecker.IsStreamingAssetsHasBundle (packPath);
		if (bIsCurrentVersion && bIsStreamingAssetsHasBundle) {
			sSavePath = VersionChecker.GetSavePath (packPath);
		} else if (!bIsCurrentVersion) {
			sSavePath = VersionChecker.GetSavePath (packPath);
		}
		if (!m_AssetBundleCnt.ContainsKey (packPath)) {
			return 0;
		}
		m_AssetBundleCnt [packPath] -= iCnt;
		int cnt = m_AssetBundleCnt [packPath];
		if (cnt <= 0) {
			m_AssetBundleCnt.Remove (packPath);
		}
		return cnt;
	}

	/// <summary>
	/// Returns the cached bundle for a bundle key, or null when none is cached.
	/// </summary>
	public static AssetBundle GetAssetBundle (string sPackPath)
	{
		if (!m_AsyncLoadAssetBundle.ContainsKey (sPackPath)) {
			return null;
		}
		return m_AsyncLoadAssetBundle [sPackPath];
	}

	/// <summary>
	/// Unload(false) keeps objects already loaded from the bundles alive. m_AsyncRequest and
	/// m_Loading are left as they are.
	/// </summary>
	public static void UnloadAllAssetBundle ()
	{
		foreach (KeyValuePair<string, AssetBundle> entry in m_AsyncLoadAssetBundle) {
			AssetBundle assetBundle = entry.Value;
			if (assetBundle != null) {
				assetBundle.Unload (false);
			}
		}
		m_AsyncLoadAssetBundle.Clear ();
		m_AssetBundleCnt.Clear ();
		if (m_ShaderBundle != null) {
			m_ShaderBundle.Unload (false);
			m_ShaderBundle = null;
		}
		Debug.Log ("UnloadAllAssetBundle");
	}

	/// <summary>
	/// ResRef and ResourceManager are checked first so reference counts are up to date. Bundles
	/// still owned by an active loader or counted at least once are kept, and the rest are unloaded
	/// with m_UnloadBundleAssets. A new dictionary is built because removing entries while
	/// enumerating would throw.
	/// </summary>
	public static void CleanupAssetBundle ()
	{
		ResRef.CheckResRefValidate ();
		ResourceManager.CheckReleaseRes ();
		Dictionary<string, AssetBundle> tmpD = new Dictionary<string, AssetBundle> ();
		foreach (KeyValuePair<string, AssetBundle> entry in m_AsyncLoadAssetBundle) {
			string sBundle = entry.Key;
			AssetBundle assetBundle = entry.Value;
			if ((m_Loading != null && m_Loading.ContainsKey (sBundle)) || (m_AssetBundleCnt.ContainsKey (sBundle) && m_AssetBundleCnt [sBundle] >= 1)) {
				tmpD [sBundle] = assetBundle;
			} else {
				if (assetBundle != null) {
					assetBundle.Unload (m_UnloadBundleAssets);
				}
			}
		}
		m_AsyncLoadAssetBundle.Clear ();
		m_AsyncLoadAssetBundle = tmpD;
	}

	/// <summary>
	/// True means the resource can be taken from the packaged copy rather than from a downloaded
	/// save file. The marker path runtime_download always gives false so it goes through the
	/// download path, and missing version tables give true.
	/// </summary>
	public static bool IsCurrentVersion (string sPath)
	{
		if (sPath == "runtime_download") {
			return false;
		}
		if (VersionChecker.m_LocalVersion == null || VersionChecker.m_ServerVersion == null) {
			return true;
		}
		// Only the case where neither table has a "Bundle" section returns true here.
		if (!VersionChecker.m_LocalVersion.ContainsKey ("Bundle") && !VersionChecker.m_ServerVersion.ContainsKey ("Bundle")) {
			return true;
		}
		JSONObject local = VersionChecker.m_LocalVersion ["Bundle"].Obj;
		JSONObject server = VersionChecker.m_ServerVersion ["Bundle"].Obj;
		string sInPath = InPack (sPath);
		// Equal version strings on both sides mean the packaged copy is current.
		if (local.ContainsKey (sInPath) && // 本地有包
		    server.ContainsKey (sInPath) && // 服务器有包
		    local [sInPath].Str == server [sInPath].Str) { // 版本相同
			return true;
		}
		// A bundle absent from the server Bundle table counts as current unless RuntimeBundle
		// lists it. Different versions, a bundle missing locally, or one listed only in
		// RuntimeBundle give false.
		if (!server.ContainsKey (sInPath)) {
			if (!VersionChecker.m_ServerVersion.ContainsKey ("RuntimeBundle")) {
				return true;
			}
			JSONObject server_runtime = VersionChecker.m_ServerVersion ["RuntimeBundle"].Obj;
			if (!server_runtime.ContainsKey (sInPath)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Paths under Config.SCENE_DIR are scenes unless they contain "lightmap" or "navmesh" in any
	/// letter case, which are loaded as ordinary objects.
	/// </summary>
	public static bool IsScenePath (string sPath)
	{
		if (sPath.StartsWith (Config.SCENE_DIR) && sPath.ToLower ().IndexOf ("lightmap") < 0 && sPath.ToLower ().IndexOf ("navmesh") < 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Looks up the path in the server ResInPack table and returns the bundle key it maps to;
	/// without a table or an entry the path is its own key.
	/// </summary>
	public static string InPack (string sPath) //如果被打包在其它bundle中的话，返回被打到的bundle名
	{
		if (VersionChecker.m_ServerVersion == null) {
			return sPath;
		}
		if (!VersionChecker.m_ServerVersion.ContainsKey ("ResInPack")) {
			return sPath;
		}
		JSONObject version = VersionChecker.m_ServerVersion ["ResInPack"].Obj;
		if (!version.ContainsKey (sPath)) {
			return sPath;
		}
		return version [sPath].Str;
	}

	/// <summary>
	/// Synchronous bundle creation from a file path.
	/// </summary>
	public static AssetBundle CreateFromFile (string sPath)
	{
		return AssetBundle.CreateFromFile (sPath);
	}


	/// <summary>
	/// Takes the bundle from a finished request and caches it; the request entry is left in
	/// m_AsyncRequest, and an unfinished request gives null.
	/// </summary>
	public static AssetBundle GetAssetBundleFromAsyncRequest (string sPackPath)
	{
		AssetBundle assetBundle = null;
		if (m_AsyncRequest.ContainsKey (sPackPath)) {
			try {
				AssetBundleCreateRequest request = m_AsyncRequest [sPackPath];
				if (request != null) {
					if (request.isDone) {
						assetBundle = request.assetBundle;
						if (assetBundle != null) {
							m_AsyncLoadAssetBundle [sPackPath] = assetBundle;
						}
					}
				}
			} catch (Exception e) {
				Debug.LogException (e);
			}
		}
		return assetBundle;
	}

	/// <summary>
	/// Exceptions from the bundle are logged and turned into a null result.
	/// </summary>
	public static UnityEngine.Object AssetBundleLoadObject (AssetBundle assetBundle, string sObjectName, Type t)
	{
		try {
			return assetBundle.Load (sObjectName, t);
		} catch (Exception e) {
			Debug.LogException (e);
		}
		return null;
	}

	/// <summary>
	/// Tries the guessed type first, then each other type in m_CheckTypes in order, then the
	/// bundle's mainAsset. For example, a guessed Texture that fails is retried as GameObject,
	/// AudioClip and Font. A path containing "imgbs/" is treated as a TextAsset holding image bytes
	/// and is returned as a Texture.
	/// </summary>
	public static UnityEngine.Object GuessLoadObjectFromAssetBundle (AssetBundle assetBundle, string sPath, Type tGuess)
	{
		string sObjectName = GetObjectNameFromPath (sPath);
		UnityEngine.Object obj = AssetBundleLoadObject (assetBundle, sObjectName, tGuess);
		if (obj == null) {
			for (int ii = 0; ii < m_CheckTypes.Count; ii++) {
				Type tTest = m_CheckTypes [ii];
				if (tTest == tGuess) {
					continue;
				}
				obj = AssetBundleLoadObject (assetBundle, sObjectName, tTest);
				if (obj != null) {
					break;
				}
			}
		}
		try {
			if (obj == null) {
				obj = assetBundle.mainAsset;
			}
		} catch (Exception e) {
			Debug.LogException (e);
		}
		if (sPath.IndexOf ("imgbs/") >= 0) {
			obj = GetTextureFromTextAsset (obj as TextAsset);
		}
		return obj;
	}

	/// <summary>
	/// Resources counterpart of GuessLoadObjectFromAssetBundle, ending with an untyped load instead
	/// of mainAsset.
	/// </summary>
	public static UnityEngine.Object GuessLoadObject (string sLocalRes, Type tGuess)
	{
		UnityEngine.Object obj = Resources.Load (sLocalRes, tGuess);
		if (obj == null) {
			for (int ii = 0; ii < m_CheckTypes.Count; ii++) {
				Type tTest = m_CheckTypes [ii];
				if (tTest == tGuess) {
					continue;
				}
				obj = Resources.Load (sLocalRes, tTest);
				if (obj != null) {
					break;
				}
			}
		}
		if (obj == null) {
			//because we cant get res suffix("png","prefab") in ObbFileSystem
			obj = Resources.Load (sLocalRes); //get objet we dont specific type.
		}
		return obj;
	}

	/// <summary>
	/// Loads the shader bundle first, then prefers a finished async request over reading the file
	/// again. On any exception the save file is deleted, so a later load downloads it again.
	/// </summary>
	public static AssetBundle LoadAssetBundleImmediate (string sPackPath, string sSavePath)
	{
		AssetBundle assetBundle = null;
		try {
			PreloadShaderAssetBundle ();
			assetBundle = GetAssetBundleFromAsyncRequest (sPackPath);
			if (assetBundle == null) {
				assetBundle = CreateFromFile (sSavePath);
				if (assetBundle != null) {
					m_AsyncLoadAssetBundle [sPackPath] = assetBundle;
				}
			}
		} catch (Exception e) {
			Debug.LogException (e);
			File.Delete (sSavePath);
		}
		return assetBundle;
	}

	/// <summary>
	/// Takes the bundle key as given, without InPack, and adds one reference when the file exists
	/// and the bundle loads.
	/// </summary>
	public static void CacheAssetBundle (string sPackPath)
	{
		string sSavePath = VersionChecker.GetSavePath (sPackPath);
		if (!string.IsNullOrEmpty (sSavePath) && File.Exists (sSavePath)) {
			AssetBundle assetBundle = GetAssetBundle (sPackPath);
			if (assetBundle == null) {
				assetBundle = LoadAssetBundleImmediate (sPackPath, sSavePath);
			}
			if (assetBundle != null) {
				if (!m_AssetBundleCnt.ContainsKey (sPackPath)) {
					m_AssetBundleCnt [sPackPath] = 1;
				} else {
					m_AssetBundleCnt [sPackPath] += 1;
				}
			}
		}
	}

	/// <summary>
	/// LoadImage replaces the 2x2 placeholder's size and contents with the decoded image.
	/// </summary>
	public static Texture GetTextureFromBytes (Byte[] bs)
	{
		if (bs == null) {
			return null;
		} else {
			Texture2D texture2D = Texture2D.CreateExternalTexture (2, 2, TextureFormat.ARGB32, false, false, IntPtr.Zero);
			texture2D.LoadImage (bs);
			return texture2D;
		}
	}

	public static Texture GetTextureFromTextAsset (TextAsset asset)
	{
		if (asset == null) {
			return null;
		} else {
			return GetTextureFromBytes (asset.bytes);
		}
	}

	/// <summary>
	/// Synchronous load that returns the object, or null for empty paths, scenes and failures. It
	/// uses Resources when the packaged copy is current and there is no StreamingAssets bundle, or
	/// when Config.m_IsXinShouFight is set. Otherwise, or when Resources gives nothing, it loads
	/// from the save file's bundle.
	/// </summary>
	public static object LoadImmediate (string sPath)
	{
		if (string.IsNullOrEmpty (sPath)) {
			return null;
		}
		object res = null;
		string sDataPath = sPath;
		string sInPath = InPack (sPath);
		Type tGuess = GuessType (sPath);
		bool bIsCurrentVersion = IsCurrentVersion (sPath);
		bool bIsStreamingAssetsHasBundle = VersionChecker.IsStreamingAssetsHasBundle (sInPath);
		bool bIsScenePath = IsScenePath (sPath);
		string sSavePath = VersionChecker.GetSavePath (sInPath);
		List<string> lstPath = null;
		List<OnFinishCallback> lstOnFinish = null;
		List<OnFailedCallback> lstOnFailed = null;
		// The lists are copied before DestroySelf, because Release clears the callback lists and
		// nulls m_Res.
		if (m_CheckAsyncLoad && m_Loading != null && m_Loading.ContainsKey (sInPath) && File.Exists (sSavePath)) {
			// 示例：有player.ui.amu的下载任务，但没来得及下载。没找到版本一致的playerupdate.ui.amu，从StreamingAssets获取到player.ui.amu
			ResourceLoader loader = m_Loading [sInPath];
			lstPath = new List<string> (loader.m_Path);
			lstOnFinish = new List<OnFinishCallback> (loader.m_OnFinish);
			lstOnFailed = new List<OnFailedCallback> (loader.m_OnFailed);
			loader.DestroySelf ();
		}
		// In this branch scenes are loaded synchronously by file name, and names containing
		// "Additive" are loaded additively; the method then returns null.
		if (Config.m_IsXinShouFight || (bIsCurrentVersion && !bIsStreamingAssetsHasBundle)) {
			if (!bIsScenePath) {
				res = GuessLoadObject (sDataPath, tGuess);
			} else {
				string sScene = System.IO.Path.GetFileNameWithoutExtension (sPath);
				if (sScene.IndexOf ("Additive") >= 0) {
					Application.LoadLevelAdditive (sScene);
				} else {
					Application.LoadLevel (sScene);
				}
				return null;
			}
		}
		AssetBundle assetBundle = null;
		// Also reached when the Resources load returned null, so the bundle acts as a fallback.
		if (res == null && !string.IsNullOrEmpty (sSavePath) && File.Exists (sSavePath)) {
			assetBundle = GetAssetBundle (sInPath);
			if (assetBundle == null) {
				assetBundle = LoadAssetBundleImmediate (sInPath, sSavePath);
			}
			if (assetBundle != null) {
				if (!bIsScenePath) {
					res = GuessLoadObjectFromAssetBundle (assetBundle, sPath, tGuess);
				} else {
					try {
						// Bundle scenes need the async path; the exception is only logged and res
						// stays null.
						throw new Exception ("assetbundle scene can not LoadImmediate");
					} catch (Exception e) {
						Debug.LogException (e);
					}
				}
			}
		}
		// Replays each taken-over request in its original order. The requested path reuses res,
		// other paths load from the same bundle, and with no bundle they get the failure callback.
		if (m_CheckAsyncLoad && lstPath != null) {
			//when finished some task were done,the lstPath has one path(sPath) at least
			for (int ii = 0; ii < lstPath.Count; ii++) {
				object obj = null;
				string sNextPath = lstPath [ii];
				if (sPath == sNextPath) {
					obj = res;
				} else if (assetBundle != null) {
					obj = GuessLoadObjectFromAssetBundle (assetBundle, sNextPath, GuessType (sNextPath));
				}
				if (obj != null) {
					OnFinishCallback callback = lstOnFinish [ii];
					if (callback != null) {
						callback (sNextPath, obj);
					}
				} else {
					OnFailedCallback callback = lstOnFailed [ii];
					if (callback != null) {
						callback (sNextPath, "failed to load " + sNextPath);
					}
				}
			}
		}
		return res;
	}

	/// <summary>
	/// Idempotent teardown that stops coroutines, unregisters the loader, returns counter slots,
	/// keeps a finished bundle request, stops downloads and notifies Lua for each path.
	/// </summary>
	public void Release ()
	{
		if (m_Released) {
			return;
		}
		m_Released = true;
		m_Res = null;
		m_SceneAsyncOp = null;
		m_AssetBundleOp = null;
		m_ObjectOp = null;
		// Stopping coroutines here means a coroutine stopped mid-step never reaches its own
		// counter decrement, so the flags below do it instead.
		StopAllCoroutines ();
		string sInPath = this.m_ResInPath;
		if (m_Loading != null) {
			m_Loading.Remove (sInPath);
		}
		if (m_OnFailed != null) {
			m_OnFailed.Clear ();
		}
		if (m_OnFinish != null) {
			m_OnFinish.Clear ();
		}
		FileStream fs = m_FS;
		m_FS = null;
		if (fs != null) {
			fs.Close ();
		}
		if (m_AsyncLoading) {
			m_AsyncLoading = false;
			if (!m_IsUnlimitDownload) {
				m_UseAsyncLoadAmount--;
			}
		}
		if (m_AssetBundleLoading) {
			m_AssetBundleLoading = false;
			if (!m_IsUnlimitDownload) {
				m_UseAssetBundleAmount--;
			}
		}
		if (m_Downloading) {
			m_Downloading = false;
			if (!m_IsUnlimitDownload) {
				m_UseDownloadAmount--;
			}
		}
		// A finished create request is moved into the cache so its bundle is not lost when this
		// loader goes away.
		if (m_AsyncRequest.ContainsKey (sInPath)) {
			AssetBundleCreateRequest request = m_AsyncRequest [sInPath];
			m_AsyncRequest.Remove (sInPath);
			if (request != null) {
				if (request.isDone) {
					if (GetAssetBundle (sInPath) == null) {
						AssetBundle assetBundle = request.assetBundle;
						if (assetBundle != null) {
							m_AsyncLoadAssetBundle [sInPath] = assetBundle;
						}
					}
				}
			}
		}
		try {
			if (m_WWW != null) {
				m_WWW.Dispose ();
				m_WWW = null;
			}
		} catch (Exception e) {
			Debug.LogException (e);
		}
		// With no download thread running, the HTTP resources are closed here; otherwise only the
		// stop flag is set, and the thread sees it and cleans up on its own.
		if (m_HttpStop) {
			try {
				HttpDownloadCleanup (false);
			} catch (Exception e) {
				Debug.LogException (e);
			}
		} else {
			m_HttpStop = true;
		}
		// Each requested path is reported to the Lua function
		// libs.resmgr.OnAsyncGetResourceRemoved, even when it loaded successfully.
		if (!LuaProxy.HasInstance ()) {
			return;
		}
		LuaProxy proxy = LuaProxy.GetInstance ();
		for (int ii = 0; ii < m_Path.Count; ii++) {
			try {
				proxy.CallFunction1 ("libs.resmgr.OnAsyncGetResourceRemoved", m_Path [ii]);
			} catch (Exception e) {
				Debug.LogException (e);
			}
		}
	}

	// Use this for initialization
	void Start ()
	{
		// Only the first path decides scene or object loading; every path in this loader shares
		// one bundle key.
		if (!IsScenePath (m_Path [0])) {
			StartCoroutine (AsyncLoad ());
		} else {
			StartCoroutine (AsyncLoadScene ());
		}
	}

	/// <summary>
	/// Covers destruction from outside DestroySelf, such as scene teardown; m_Released stops a
	/// second Release.
	/// </summary>
	void OnDestroy ()
	{
		Release ();
	}

	/// <summary>
	/// Release takes effect at once; the GameObject itself is destroyed after a random delay of 0.2
	/// to 0.5 seconds.
	/// </summary>
	public void DestroySelf ()
	{
		Release ();
		Destroy (this.gameObject, UnityEngine.Random.Range (0.2f, 0.5f));
	}

	/// <summary>
	/// Case-insensitive substring checks in a fixed order, so "Sound/texture_a" gives Texture
	/// because "texture" is checked first. Anything unmatched is treated as a GameObject.
	/// </summary>
	public static Type GuessType (string sPath)
	{
		string sLow = sPath.ToLower ();
		if (sLow.IndexOf ("texture") >= 0) {
			return TEXTURE_TYPE;
		} else if (sLow.IndexOf ("music") >= 0 || sLow.IndexOf ("sound") >= 0) {
			return AUDIO_TYPE;
		} else if (sLow.IndexOf ("font") >= 0) {
			return FONT_TYPE;
		} else {
			return GAMEOBJECT_TYPE;
		}
	}

	/// <summary>
	/// Waits for an object-load slot, loads from Resources with the guessed type, then retries the
	/// other types, and stores the result in m_Res[idx]. The cap is read once on entry.
	/// </summary>
	public IEnumerator GuessAsyncLoadObject (int idx, string sDataPath, Type tGuess)
	{
		if (!m_IsUnlimitDownload) {
			int iMaxAsyncLoadCanUse = m_MaxAsyncLoadCanUse;
			while (iMaxAsyncLoadCanUse <= m_UseAsyncLoadAmount) {
				yield return new WaitForEndOfFrame ();
			}
			m_UseAsyncLoadAmount++;
		}
		m_AsyncLoading = true;
	
		ResourceRequest request = null;
		try {
			// Exceptions are logged and leave request null, which skips straight to the fallback
			// types.
			request = Resources.LoadAsync (sDataPath, tGuess);
			if (m_ObjectBackgroundLoad) {
				request.allowSceneActivation = false;
			}
		} catch (Exception e) {
			Debug.LogException (e);
		}
		if (request != null) {
			// Low and BelowNormal both become 0.
			int priority = 0; // ThreadPriority.Low, ThreadPriority.BelowNormal, ThreadPriority.Normal, ThreadPriority.High             
			if (m_Priority == ThreadPriority.Normal) {
				priority = 1;
			} else if (m_Priority == ThreadPriority.High) {
				priority = 2;
			}
			request.priority = priority;
			//guess in local data dir
			while (!m_Released && !request.isDone) {
				yield return new WaitForEndOfFrame ();
				if (request.progress >= 0.9f) {
					request.allowSceneActivation = true;
				}
			}
			try {
				if (!m_Released) {
					m_Res [idx] = request.asset;
				}
			} catch (Exception e) {
				Debug.LogException (e);
			}
			request = null;
		}
		// Each fallback type gets its own request; the loop ends at the first non-null asset or on
		// release.
		if (!m_Released && m_Res [idx] == null) {
			for (int ii = 0; ii < m_CheckTypes.Count; ii++) {
				if (m_Released) {
					break;
				}
				Type tTest = m_CheckTypes [ii];
				if (tTest == tGuess) {
					continue;
				}
				try {
					request = Resources.LoadAsync (sDataPath, tTest);
					if (m_ObjectBackgroundLoad) {
						request.allowSceneActivation = false;
					}
				} catch (Exception e) {
					Debug.LogException (e);
				}
				if (request != null) {
					while (!m_Released && request != null && !request.isDone) {
						yield return new WaitForEndOfFrame ();
						if (request.progress >= 0.9f) {
							request.allowSceneActivation = true;
						}
					}
					try {
						if (!m_Released) {
							m_Res [idx] = request.asset;
						}
					} catch (Exception e) {
						Debug.LogException (e);
					}
					request = null;
					if (m_Released || m_Res [idx] != null) {
						break;
					}
				}
			}
		}

		// The slot is returned even when nothing loaded; Release only returns it if this point is
		// not reached.
		if (!m_IsUnlimitDownload) {
			m_UseAsyncLoadAmount--;
		}
		m_AsyncLoading = false;
	}

	/// <summary>
	/// Reads the bundle file into memory in chunks over several frames, then creates the bundle
	/// with CreateFromMemory and caches it. On error a corrupt file is deleted and nothing is
	/// cached.
	/// </summary>
	public IEnumerator AsyncLoadFSAssetBundle (string sPackPath, string sSavePath)
	{
		bool bIsScenePath = IsScenePath (sPackPath);
		bool bObjectBackgroundLoad = bIsScenePath ? m_SceneBackgroundLoad : m_ObjectBackgroundLoad;
		bool bError = false;
		byte[] bytes = null;
		// A loader no longer registered skips reading; bytes stays null and creation below is then
		// flagged as an error.
		if (m_Loading.ContainsKey (sPackPath)) {
			try {
				m_FS = new FileStream (sSavePath, FileMode.Open, FileAccess.Read, FileShare.Read);
			} catch (Exception e) {
				Debug.LogException (e);
				bError = true;
			}
			if (!bError) {
				int readBytes = (int)m_FS.Length;
				bytes = new byte[readBytes];
				int offset = 0;
				int loadPerBytes = m_AssetBundleLoadPerBytes;
				if (m_Priority == ThreadPriority.Normal) {
					loadPerBytes *= 4;
				} else if (m_Priority == ThreadPriority.High) {
					loadPerBytes *= 16;
				}
				while (!m_Released && offset < readBytes) {
					int curBytes = 0;
					// Scene bundles, or a negative chunk size, read in fifths: 1,000,000 bytes
					// gives 200,000 per frame. With 32768-byte chunks, 100,000 bytes take four
					// reads, the last of 1696 bytes.
					if (bIsScenePath || m_AssetBundleLoadPerBytes < 0) {
						curBytes = readBytes / 5;
					} else {
						curBytes = m_AssetBundleLoadPerBytes;
					}
					// Files under 5 bytes give a fifth of 0, so the whole file is read at once.
					if (curBytes < 1) {
						curBytes = readBytes;
					}
					if (offset + curBytes > readBytes) {
						curBytes = readBytes - offset;
					}
					if (curBytes < 1) {
						break;
					}
					int nRead = -1;
					try {
						nRead = m_FS.Read (bytes, offset, curBytes);
					} catch (Exception e) {
						Debug.LogException (e);
						bError = true;
						break;
					}
					// A zero-byte read before the expected length counts as a failed load.
					if (nRead > 0) {
						offset += nRead;
					} else {
						Debug.LogError ("loadfile error " + sSavePath + " " + readBytes + " " + offset + " " + curBytes + " " + nRead);
						bError = true;
						break;
					}
					yield return null;
				}
				try {
					FileStream tmp = m_FS;
					m_FS = null;
					if (tmp != null) {
						tmp.Close ();
					}
				} catch (Exception e) {
					Debug.LogException (e);
				}
			}
		}
		// Another loader may have cached the bundle while this one was reading; then no second
		// bundle is created.
		AssetBundle assetBundle = GetAssetBundle (sPackPath);
		AssetBundleCreateRequest request = null;
		float t0 = 0.0f;
		if (
			!m_Released &&
			!bError &&
			assetBundle == null
		) {
			try {
				if (m_Loading.ContainsKey (sPackPath)) {
					t0 = Time.realtimeSinceStartup;
					int priority = 0;
					if (m_Priority == ThreadPriority.Normal) {
						priority = 1;
					} else if (m_Priority == ThreadPriority.High) {
						priority = 2;
					}
					// Registering the request lets LoadImmediate and Release take the bundle once
					// it finishes.
					request = AssetBundle.CreateFromMemory (bytes);
					request.priority = priority;
					m_AsyncRequest [sPackPath] = request;
					t0 = Time.realtimeSinceStartup - t0;
				} else {
					bError = true;
				}
			} catch (Exception e) {
				// A bundle that cannot be created is treated as corrupt and its file is deleted,
				// so the next load downloads it again.
				Debug.LogException (e);
				bError = true;
				if (File.Exists (sSavePath)) {
					File.Delete (sSavePath);
				}
			}
			if (!bError) {
				if (bObjectBackgroundLoad) {
					request.allowSceneActivation = false;
				}
				m_AssetBundleOp = request;
				// Also stops when another path has removed the request before 0.9 progress, as
				// Release does, or when the bundle appeared in the cache from elsewhere.
				while (!request.isDone) {
					if (request.progress >= 0.9f) {
						request.allowSceneActivation = true;
					}
					if (!m_AsyncRequest.ContainsKey (sPackPath) && request.progress < 0.9f) {
						break;
					}
					assetBundle = GetAssetBundle (sPackPath);
					if (assetBundle != null) {
						break;
					}
					yield return new WaitForEndOfFrame ();
				}
				try {
					assetBundle = GetAssetBundle (sPackPath);
					if (assetBundle == null) {
						// AssetBundle.Unload maybe set the request == null
						if (request.isDone) {
							assetBundle = request.assetBundle;
						}
						if (assetBundle != null) {
							m_AsyncLoadAssetBundle [sPackPath] = assetBundle;
						}
					}
					request = null;
				} catch (Exception e) {
					Debug.LogException (e);
					bError = true;
					if (File.Exists (sSavePath)) {
						File.Delete (sSavePath);
					}
				} finally {
					// The request entry is always removed, and a finished bundle not yet cached is
					// cached here even if an exception happened above.
					if (m_AsyncRequest.ContainsKey (sPackPath)) {
						request = m_AsyncRequest [sPackPath];
						m_AsyncRequest.Remove (sPackPath);
						if (assetBundle == null) {
							if (request != null) {
								if (request.isDone) {
									if (GetAssetBundle (sPackPath) == null) {
										assetBundle = request.assetBundle;
										if (assetBundle != null) {
											m_AsyncLoadAssetBundle [sPackPath] = assetBundle;
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Exceptions are logged and give null, so callers skip that type.
	/// </summary>
	public static UnityEngine.AssetBundleRequest CreateAssetBundleRequest (AssetBundle assetBundle, string sObjectName, Type t)
	{
		try {
			return assetBundle.LoadAsync (sObjectName, t);
		} catch (Exception e) {
			Debug.LogException (e);
		}
		return null;
	}

	/// <summary>
	/// Bundle counterpart of GuessAsyncLoadObject: guessed type first, then the other types, then
	/// mainAsset, all written to m_Res[idx] under an object-load slot.
	/// </summary>
	public IEnumerator GuessAsyncLoadObjectFromAssetBundle (int idx, AssetBundle assetBundle, string sObjectName, Type tGuess)
	{
		if (!m_IsUnlimitDownload) {
			int iMaxAsyncLoadCanUse = m_MaxAsyncLoadCanUse;
			while (iMaxAsyncLoadCanUse <= m_UseAsyncLoadAmount) {
				yield return new WaitForEndOfFrame ();
			}
			m_UseAsyncLoadAmount++;
		}
		m_AsyncLoading = true;
	
		AssetBundleRequest request = CreateAssetBundleRequest (assetBundle, sObjectName, tGuess);
		if (request != null) {
			if (m_ObjectBackgroundLoad) {
				request.allowSceneActivation = false;
			}
			m_ObjectOp = request;
			int priority = 0; // ThreadPriority.Low, ThreadPriority.BelowNormal, ThreadPriority.Normal, ThreadPriority.High             
			if (m_Priority == ThreadPriority.Normal) {
				priority = 1;
			} else if (m_Priority == ThreadPriority.High) {
				priority = 2;
			}
			request.priority = priority;
			while (!m_Released && !request.isDone) {
				yield return new WaitForEndOfFrame ();
				if (request.progress >= 0.9f) {
					request.allowSceneActivation = true;
				}
			}
			try {
				if (!m_Released) {
					m_Res [idx] = request.asset;
					object objLoaded = m_Res [idx];
					// The name is compared with the value from GetObjectNameFromPath, which is the
					// full path as given; on a mismatch a GameObject mainAsset is preferred.
					if (objLoaded != null && objLoaded is GameObject) {
						GameObject goLoaded = objLoaded as GameObject;
						if (goLoaded.name != sObjectName) {
							object tryMainObject = assetBundle.mainAsset;
							if (tryMainObject != null && tryMainObject is GameObject) {
								m_Res [idx] = tryMainObject;
							}
						}
					}
				}
			} catch (Exception e) {
				Debug.LogException (e);
			}
			request = null;
		}
		if (!m_Released && m_Res [idx] == null) {
			for (int ii = 0; ii < m_CheckTypes.Count; ii++) {
				if (m_Released) {
					break;
				}
				Type tTest = m_CheckTypes [ii];
				if (tTest == tGuess) {
					continue;
				}
				request = CreateAssetBundleRequest (assetBundle, sObjectName, tTest);
				if (request != null) {
					if (m_ObjectBackgroundLoad) {
						request.allowSceneActivation = false;
					}
					while (!m_Released && !request.isDone) {
						yield return new WaitForEndOfFrame ();
						if (request.progress >= 0.9f) {
							request.allowSceneActivation = true;
						}
					}
					try {
						if (!m_Released) {
							m_Res [idx] = request.asset;
						}
					} catch (Exception e) {
						Debug.LogException (e);
					}
					request = null;
					if (m_Released || m_Res [idx] != null) {
						break;
					}
				}
			}
		}
		// Last resort once every typed load has failed.
		try {
			if (!m_Released && m_Res [idx] == null) {
				m_Res [idx] = assetBundle.mainAsset;
			}
		} catch (Exception e) {
			Debug.LogException (e);
		}
		//因为模型、动画、资源可能打在一个包里 GuessLoadObjectFromAssetBundle
		if (!m_IsUnlimitDownload) {
			m_UseAsyncLoadAmount--;
		}
		m_AsyncLoading = false;
		// Runs after the slot is returned; "imgbs/" entries hold image bytes in a TextAsset and
		// become a Texture.
		if (!m_Released && m_Path [idx].IndexOf ("imgbs/") >= 0) {
			m_Res [idx] = GetTextureFromTextAsset (m_Res [idx] as TextAsset);
		}
	}

	public static void SetPatchUrl (string sUrl)
	{
		m_PatchUrl = sUrl;
	}

	/// <summary>
	/// A free download slot or High priority allows a download. When slots are full, any active
	/// loader with a higher priority blocks this one.
	/// </summary>
	public bool CheckPriority ()
	{
		if (m_MaxCanDownload > m_UseDownloadAmount) {
			return true;
		}
		if (m_Priority == ThreadPriority.High) {
			return true;
		}
		if (m_Loading != null) {
			foreach (KeyValuePair<string, ResourceLoader> entry in m_Loading) {
				ResourceLoader loader = entry.Value;
				if (loader != null && loader.m_Priority > m_Priority) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Downloads the bundle on a background thread into a "_tmp" file, resuming from the file's
	/// current length. The coroutine polls every 0.5 seconds, then decompresses into the save path
	/// and checks the hash.
	/// </summary>
	private IEnumerator HttpDownloadAssetBundle ()
	{
		// Only one HTTP request may exist per loader at a time.
		if (m_Http != null) {
			throw new Exception ("m_Http != null");
		}
		string sBundle = m_ResInPath;
		string[] arylst = Config.PATCH_URL_LIST;
		if (!string.IsNullOrEmpty (m_PatchUrl)) {
			arylst = m_PatchUrl.Split (new char[] { ',' });
		}
		int ii = 0;
		string sSavePath = VersionChecker.GetSavePath (sBundle);
		string sTmpPath = sSavePath + "_tmp";

		m_HttpStop = false; 
		bool bDone = false;
		// The thread shares bDone, ii and the m_Http fields with the coroutine and with Release.
		Thread t = new Thread (() => {
			String sDir;
			// Retries opening the temporary file every millisecond until it opens or the download
			// is stopped.
			while (!m_HttpStop) {
				try {
					sDir = Path.GetDirectoryName (sSavePath);
					if (!Directory.Exists (sDir)) {
						Directory.CreateDirectory (sDir);
					}
					m_DownloadTmpFile = new FileStream (sTmpPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
					break;
				} catch (Exception e) {
					Debug.LogException (e);
				}
				Thread.Sleep (1);
			}
			
			byte[] bytes = new byte[1428];
			//-------------------------------------------------------------------
			bool bTryNext = false;
			while (!m_HttpStop) {
				if (bTryNext) {
					// Once every base URL has failed, the thread stops itself, so the coroutine
					// ends with no save file.
					if (ii >= arylst.Length) { //传入的url列表全部试完，就不继续了
						HttpDownloadCleanup (true);
						m_HttpStop = true;
						break;
					}
					bTryNext = false;
					HttpDownloadCleanup (false);
					Thread.Sleep (1);
				} else {
					HttpDownloadCleanup (false);
				}
				//-------------------------------------------------------------------
				string sURL = arylst [ii] + "rt/" + VersionChecker.GetSaveName (sBundle);
				m_DownloadUrl = sURL;
				if (sBundle.IndexOf ("script") < 0) {
					sURL += ".gz";
				}
				// Appending at the current length makes a retry resume: with 40000 bytes already
				// saved, the request asks for a range from 40000, and the total becomes
				// ContentLength + 40000.
				long iSeek = m_DownloadTmpFile.Length;
				m_DownloadTmpFile.Seek (iSeek, SeekOrigin.Begin);
				try {
					m_Http = (HttpWebRequest)WebRequest.Create (sURL);
				} catch (Exception e) {
					bTryNext = true;
					++ii;
					Debug.LogError (sURL + " " + sBundle + " " + e.ToString ());
					continue;
				}
				m_Http.Method = "GET";
				if (iSeek > 0) {
					m_Http.AddRange ((int)iSeek); //set a start seek
				}
				try {
					m_HttpDownloadResponse = (HttpWebResponse)m_Http.GetResponse ();
				} catch (Exception e) {
					bTryNext = true;
					++ii;
					Debug.LogError (sURL + " " + sBundle + " " + e.ToString ());
					continue;
				}
				long iTotalLength = m_HttpDownloadResponse.ContentLength + iSeek;
				try {
					m_HttpDownloadStream = m_HttpDownloadResponse.GetResponseStream ();
				} catch (Exception e) {
					bTryNext = true;
					++ii;
					Debug.LogError (sURL + " " + sBundle + " " + e.ToString ());
					continue;
				}

				while (iSeek < iTotalLength) {
					// Percentage of the full size, counting bytes kept from earlier attempts.
					m_DownloadProgress = (int)(iSeek * 100 / iTotalLength);
					if (m_HttpDownloadStream.CanRead) {
						int iReadOnce = 0;
						try {
							iReadOnce = m_HttpDownloadStream.Read (bytes, 0, bytes.Length);
						} catch (Exception e) {
							bTryNext = true;
							++ii;
							Debug.LogError (sURL + " " + sBundle + " " + e.ToString ());
							break;
						}
						if (iReadOnce > 0) {
							iSeek += iReadOnce;
							m_DownloadTmpFile.Write (bytes, 0, iReadOnce);
						} else {
							// A read of 0 means the stream ended. If that happens short of the
							// total, the outer loop retries the same URL, resuming from the new
							// length.
							if (iReadOnce < 0) {
								bTryNext = true;
								break;
							}
							break;//read completed
						}
					} else {
						Thread.Sleep (1);
					}
				}
				// Only a complete download sets bDone; the tmp file is closed before the coroutine
				// reads it.
				if (iSeek == iTotalLength) {
					m_DownloadProgress = 100;
					bDone = true;
					HttpDownloadCleanup (true);
					break;
				}
				HttpDownloadCleanup (false);
			}
			HttpDownloadCleanup (true);
		});
		t.Priority = System.Threading.ThreadPriority.AboveNormal;
		t.Start ();
		while (!bDone && !m_HttpStop) { //轮询，判断下载是否完成
			yield return new WaitForSeconds (0.5f);
		}
		// Normal and High priority give faster decompression. The tmp file is deleted after
		// unzipping, and a failed hash check removes the result.
		if (bDone) {
			int speedflag = 0;
			if (m_Priority == ThreadPriority.Normal) {
				speedflag = 4;
			} else if (m_Priority == ThreadPriority.High) {
				speedflag = 4 * 4;
			}
			byte[] outputBytes = File.ReadAllBytes (sTmpPath);
			yield return StartCoroutine (GZip.AsyncUnZipToFile (sSavePath, outputBytes, speedflag, 0, -1));
			File.Delete (sTmpPath);
			DiscardIfHashMismatch (sBundle, sSavePath, m_DownloadUrl);
		}
	}

	/// <summary>
	/// Deletes the saved file when the hash differs or the check throws, so the caller then finds
	/// no file and reports failure.
	/// </summary>
	private static void DiscardIfHashMismatch (string sBundle, string sSavePath, string sUrl)
	{
		try {
			if (!CheckHash (sBundle)) {
				Debug.LogError ("hash mismatch " + sUrl + " " + sBundle);
				if (File.Exists (sSavePath)) {
					File.Delete (sSavePath);
				}
			}
		} catch (Exception e) {
			Debug.LogException (e);
			if (File.Exists (sSavePath)) {
				File.Delete (sSavePath);
			}
		}
	}

	/// <summary>
	/// Each resource is closed in its own try block so one failure does not skip the others, and
	/// each field is nulled in finally. The tmp file stays open unless asked, so retries keep
	/// appending to it.
	/// </summary>
	private void HttpDownloadCleanup (bool bCloseTmpFile)
	{
		if (m_HttpDownloadStream != null) {
			try {
				m_HttpDownloadStream.Close ();
			} catch (Exception e) {
				Debug.LogException (e);
			} finally {
				m_HttpDownloadStream = null;
			}
		}
		if (m_HttpDownloadResponse != null) {
			try {
				m_HttpDownloadResponse.Close ();
			} catch (Exception e) {
				Debug.LogException (e);
			} finally {
				m_HttpDownloadResponse = null;
			}
		}
		if (m_Http != null) {
			try {
				m_Http.Abort ();
			} catch (Exception e) {
				Debug.LogException (e);
			} finally {
				m_Http = null;
			}
		}
		if (bCloseTmpFile && m_DownloadTmpFile != null) {
			try {
				m_DownloadTmpFile.Close ();
			} catch (Exception e) {
				Debug.LogException (e);
			} finally {
				m_DownloadTmpFile = null;
			}
		}
	}

	/// <summary>
	/// WWW-based download that waits for network reachability, retries or switches base URLs on
	/// errors, then decompresses into the save path and checks the hash. Running out of URLs ends
	/// it with no file.
	/// </summary>
	private IEnumerator DownloadAssetBundle ()
	{
		if (m_WWW != null) {
			throw new Exception ("m_WWW != null");
		}
		string sBundle = m_ResInPath;
		string[] arylst = Config.PATCH_URL_LIST;
		if (!string.IsNullOrEmpty (m_PatchUrl)) {
			arylst = m_PatchUrl.Split (new char[] { ',' });
		}
		int ii = 0;
		string sSavePath = VersionChecker.GetSavePath (sBundle);
		int iBaseUrlTryTimes = 0;
		while (true) {
			while (Application.internetReachability == NetworkReachability.NotReachable) {
				yield return new WaitForEndOfFrame ();
			}
			string sBaseUrl = arylst [ii];
			// The loop does not stop at the first match, so the last later URL with fewer than 3
			// failures wins. For [A, B, C] with A failing 3 times, C is chosen.
			if (VersionChecker.m_EnableCDNBakCheck && VersionChecker.GetUrlFailedTimes (sBaseUrl) >= 3) {
				//当出错次数大于3的时候，找下一个列表的地址，如果所有列表都大于3次，那么还是用这个
				for (int jj = ii + 1; jj < arylst.Length; jj++) {
					string sNextBaseUrl = arylst [jj];
					if (VersionChecker.GetUrlFailedTimes (sNextBaseUrl) < 3) {
						ii = jj;
						sBaseUrl = sNextBaseUrl;
					}
				}
			}

			string sUrl = sBaseUrl + "rt/" + VersionChecker.GetSaveName (sBundle);
			m_DownloadUrl = sUrl;
			if (sBundle.IndexOf ("script") < 0) {
				sUrl += ".gz";
			}
			m_WWW = VersionChecker.NewWWW (sUrl);
			m_WWW.threadPriority = this.m_Priority;
			bool bTimeout = false;
			string sError = string.Empty;
			float t0 = Time.realtimeSinceStartup;
			// Also ends when the loader disposes or nulls m_WWW elsewhere.
			while (m_WWW != null && String.IsNullOrEmpty (m_WWW.error) && !m_WWW.isDone) {
				m_DownloadProgress = (int)(m_WWW.progress * 100);
				yield return new WaitForEndOfFrame ();
				if (Time.realtimeSinceStartup - t0 > m_TimeoutLimit) {
					bTimeout = true;
					break;
				}
			}
			if (bTimeout) {
				sError = "time out";
			} else {
				sError = m_WWW.error;
			}
			if (!String.IsNullOrEmpty (sError)) {
				m_WWW.Dispose ();
				m_WWW = null;
				if (Application.internetReachability == NetworkReachability.NotReachable) {
					Debug.Log ("Wait for network1 " + sUrl);
				}
				// Missing files retry the same URL every 10 seconds, with no limit.
				if (sError.IndexOf ("404") >= 0 || sError.ToLower ().IndexOf ("not found") >= 0) {
					Debug.Log ("Wait for network2 " + sUrl);
					yield return new WaitForSeconds (10.0f);
				} else { //have a try,next url
					// The counter never resets, so with CDN checking only the first error keeps
					// the same URL; every later error moves on and records a failure.
					if (VersionChecker.m_EnableCDNBakCheck) {
						iBaseUrlTryTimes++; //1次不算，可能是‘网络断了’
						if (iBaseUrlTryTimes > 1) {
							ii++;
							VersionChecker.AddUrlFailedTimes (sBaseUrl, 1);
						}
					} else {
						ii++;
					}
					Debug.LogError (sUrl + " " + sBundle + " " + sError);
					if (ii >= arylst.Length)
						break;
				}
			} else {
				// Progress is set to 100 before decompressing; m_WWW is disposed first so Release
				// finds nothing left to dispose.
				m_DownloadProgress = 100;
				byte[] input = m_WWW.bytes;
				m_WWW.Dispose ();
				m_WWW = null;
				int speedflag = 0;
				if (m_Priority == ThreadPriority.Normal) {
					speedflag = 4;
				} else if (m_Priority == ThreadPriority.High) {
					speedflag = 16;
				}
				yield return StartCoroutine (GZip.AsyncUnZipToFile (sSavePath, input, speedflag, 0, -1));
				DiscardIfHashMismatch (sBundle, sSavePath, sUrl);
				break;
			}
		}
	}

	/// <summary>
	/// Waits one frame, then replaces any existing file with the bytes; on failure it deletes
	/// whatever partial file was written.
	/// </summary>
	private IEnumerator SaveBundle (string sSavePath, byte[] bytes)
	{
		yield return null;
		try {
			string sDir = System.IO.Path.GetDirectoryName (sSavePath);
			if (!System.IO.Directory.Exists (sDir)) {
				System.IO.Directory.CreateDirectory (sDir);
			}
			if (File.Exists (sSavePath)) {
				File.Delete (sSavePath);
			}
			File.WriteAllBytes (sSavePath, bytes);
			bytes = null;
		} catch (Exception e) {
			Debug.LogException (e);
			try {
				if (File.Exists (sSavePath)) {
					File.Delete (sSavePath);
				}
			} catch (Exception e2) {
				Debug.LogException (e2);
			}
		}
	}

	// 将某些已经加载好的资源都激活，防止执行了unavtive动作，卡在LoadAsync的状态里了。
	public static void ActiveAllLoader ()
	{
		// Iterates a copy so callbacks that change m_Loading cannot break the enumeration.
		try {
			if (m_Loading != null) {
				Dictionary<string, ResourceLoader> tmp = new Dictionary<string, ResourceLoader> (m_Loading);
				foreach (KeyValuePair<string, ResourceLoader> entry in tmp) {
					try {
						ResourceLoader loader = entry.Value;
						if (loader != null) {
							if (loader.m_AssetBundleOp != null) {
								loader.m_AssetBundleOp.allowSceneActivation = true;
							}
							if (loader.m_SceneAsyncOp != null) {
								loader.m_SceneAsyncOp.allowSceneActivation = true;
							}
							if (loader.m_ObjectOp != null) {
								loader.m_ObjectOp.allowSceneActivation = true;
							}
						}
					} catch (Exception e) {
						Debug.LogException (e);
					}
				}
			}
		} catch (Exception e) {
			Debug.LogException (e);
		}
	}

	/// <summary>
	/// No expected hash counts as a pass. A missing save path or file fails, and otherwise the
	/// file's MD5 is compared with the expected hash ignoring case.
	/// </summary>
	public static bool CheckHash(string sBundle)
	{
		string sHash = VersionChecker.GetHash (sBundle);
		if (string.IsNullOrEmpty (sHash)) {
			return true;
		}
		string sSavePath = VersionChecker.GetSavePath (sBundle);
		if (string.IsNullOrEmpty (sSavePath)) {
			return false;
		}
		if (!File.Exists (sSavePath)) {
			return false;
		}
		return sHash.ToLower () == MD5Util.FileMD5 (sSavePath).ToLower ();
	}

	/// <summary>
	/// Makes sure the scene's bundle is loaded, downloading it if needed, then asks Lua whether to
	/// load the level. It loads normally or additively and finishes with an unload of the bundle,
	/// null-object finish callbacks and DestroySelf.
	/// </summary>
	private IEnumerator AsyncLoadScene ()
	{
		ResourceLoader.ActiveAllLoader ();
		yield return new WaitForEndOfFrame ();
		string sPath = m_Path [0];
		string sSceneName = System.IO.Path.GetFileNameWithoutExtension (sPath);
		AssetBundle assetBundle = null;
		String sPackPath = this.m_ResInPath;
		bool bIsCurrentVersion = IsCurrentVersion (sPath);
		bool bIsStreamingAssetsHasBundle = VersionChecker.IsStreamingAssetsHasBundle (sPackPath);
		if (m_AsyncLoadAssetBundle.ContainsKey (sPackPath)) {
			assetBundle = m_AsyncLoadAssetBundle [sPackPath];
		}
		if (assetBundle == null) {
			// A current packaged scene loads directly by name without a bundle.
			if (bIsCurrentVersion && !bIsStreamingAssetsHasBundle) {
				//不需要加载AssetBundle
			} else {
				string sSavePath = VersionChecker.GetSavePath (sPackPath);
				if (!File.Exists (sSavePath)) {
					if (!m_IsUnlimitDownload) {
						int iMaxCanDownload = m_MaxCanDownload;
						while (iMaxCanDownload <= m_UseDownloadAmount) {
							yield return null;
						}
						m_UseDownloadAmount++;
					}
					m_Downloading = true; 
					if (m_IsUseHttpDownload) {
						if (!Application.isEditor || Config.DEBUG_EDITOR) {
							yield return StartCoroutine (HttpDownloadAssetBundle ());
						} else {
							yield return StartCoroutine (DownloadAssetBundle ());
						}
					} else {
						yield return StartCoroutine (DownloadAssetBundle ());
					}
					if (!m_IsUnlimitDownload) {
						m_UseDownloadAmount--;
					}
					m_Downloading = false;
				}
				if (File.Exists (sSavePath)) {
					PreloadShaderAssetBundle ();
					assetBundle = GetAssetBundle (sPackPath);
					if (assetBundle == null) {
						yield return StartCoroutine (AsyncLoadFSAssetBundle (sPackPath, sSavePath));
						assetBundle = GetAssetBundle (sPackPath);
					}
				}
			}
		}
		LuaProxy proxy = null;
		bool bNeedLoad = true;
		if (LuaProxy.HasInstance ()) {
			proxy = LuaProxy.GetInstance ();
			proxy.Require ("libs.resmgr");
			// Element 1 of the returned array is read as the bool answer.
			bNeedLoad = (bool)proxy.CallFunctionNoGCWithReturn ("libs.resmgr.IsNeedLoadLevel", new object[]{ sSceneName }) [1];
		}

		if (bNeedLoad) {
			Application.backgroundLoadingPriority = this.m_Priority;
			if (sSceneName.IndexOf ("Additive") >= 0) {
				// An additive scene loads only when its name contains the current level name;
				// otherwise nothing loads, but the finish callbacks still run.
				if (sSceneName.IndexOf (Application.loadedLevelName) >= 0) {
					try {
						m_SceneAsyncOp = Application.LoadLevelAdditiveAsync (sSceneName);
						if (m_SceneBackgroundLoad) {
							m_SceneAsyncOp.allowSceneActivation = false;
						}
					} catch (Exception e) {
						Debug.LogWarning (e.ToString ());
					}
					if (m_SceneAsyncOp == null) {
						foreach (OnFailedCallback callback in m_OnFailed) {
							try {
								callback (sPath, "can not load");
							} catch (Exception e) {
								Debug.LogException (e);
							}
						}
						DestroySelf ();
						yield break; //cancel task
					}

					yield return new WaitForSeconds (0.5f);
					while (!m_SceneAsyncOp.isDone) {
						yield return new WaitForSeconds (0.5f);
						if (m_SceneAsyncOp.progress >= 0.9f) {
							m_SceneAsyncOp.allowSceneActivation = true;
						}
					}
				}
			} else {
				m_SceneAsyncOp = Application.LoadLevelAsync (sSceneName);
				if (m_SceneAsyncOp == null) {
					foreach (OnFailedCallback callback in m_OnFailed) {
						try {
							callback (sPath, "can not load");
						} catch (Exception e) {
							Debug.LogException (e);
						}
					}
					DestroySelf ();
					yield break; //cancel task
				}
				if (m_SceneBackgroundLoad) {
					m_SceneAsyncOp.allowSceneActivation = false;
				}
				while (!m_SceneAsyncOp.isDone) {
					yield return new WaitForEndOfFrame ();
					if (m_SceneAsyncOp.progress >= 0.9f) {
						m_SceneAsyncOp.allowSceneActivation = true;
					}
				}
			}
			yield return new WaitForEndOfFrame ();
		}
		// The bundle is unloaded and dropped from the cache once the level has loaded.
		if (assetBundle != null) {
			assetBundle.Unload (false);
		}
		m_AsyncLoadAssetBundle.Remove (sPackPath);
		foreach (OnFinishCallback callback in m_OnFinish) {
			try {
				callback (sPath, null);
			} catch (Exception e) {
				Debug.LogException (e);
			}
		}
		DestroySelf ();
	}

	/// <summary>
	/// Handles each path in order. Resources-backed loads finish after the first path; bundle loads
	/// ensure the file, wait for a bundle slot, load the bundle once, load the object, then call
	/// that path's callback.
	/// </summary>
	private IEnumerator AsyncLoad ()
	{
		int loaderIndex = 0;
		for (loaderIndex = 0; loaderIndex < m_Path.Count; loaderIndex++) {
			string sPath = m_Path [loaderIndex];
			string sExt = Path.GetExtension (sPath);
			Type tGuess = GuessType (sPath);
			string sDataPath = string.Empty;
			// Replace removes every occurrence of the extension, so "UI/icon.png" becomes
			// "UI/icon".
			if (!string.IsNullOrEmpty (sExt)) {
				sDataPath = sPath.Replace (sExt, string.Empty);
			} else {
				sDataPath = sPath;
			}
			string sInPath = this.m_ResInPath;
			bool bIsCurrentVersion = IsCurrentVersion (sPath);
			bool bIsStreamingAssetsHasBundle = VersionChecker.IsStreamingAssetsHasBundle (sInPath);
			UnityEngine.Application.backgroundLoadingPriority = this.m_Priority;

			if (Config.m_IsXinShouFight
			    || (bIsCurrentVersion && !bIsStreamingAssetsHasBundle)) {
				// This branch handles only the current index and then destroys the loader, so
				// later paths get no callback because Release clears them.
				yield return StartCoroutine (GuessAsyncLoadObject (loaderIndex, sDataPath, tGuess));
				if (m_Res [loaderIndex] != null) {
					try {
						if (m_OnFinish.Count > loaderIndex) {
							m_OnFinish [loaderIndex] (sPath, m_Res [loaderIndex]);
						}
					} catch (Exception e) {
						Debug.LogException (e);
					}
				} else {
					try {
						if (m_OnFailed.Count > loaderIndex) {
							m_OnFailed [loaderIndex] (sPath, sInPath + " (asyncload not exist)");
						}
					} catch (Exception e) {
						Debug.LogException (e);
					}
				}
				DestroySelf ();
				break;
			} else {
				String sSavePath = VersionChecker.GetSavePath (sInPath);
				// After either download path, the file check below decides success.
				if (!File.Exists (sSavePath)) {
					if (!m_IsUnlimitDownload) {
						int iMaxCanDownload = m_MaxCanDownload;
						while (iMaxCanDownload <= m_UseDownloadAmount) {
							yield return null;
						}
						m_UseDownloadAmount++;
					}
					m_Downloading = true;

					if (m_IsUseHttpDownload) {
						if (!Application.isEditor || Config.DEBUG_EDITOR) {
							yield return StartCoroutine (HttpDownloadAssetBundle ());
						} else {
							yield return StartCoroutine (DownloadAssetBundle ());
						}
					} else {
						yield return StartCoroutine (DownloadAssetBundle ());
					}
					if (!m_IsUnlimitDownload) {
						m_UseDownloadAmount--;
					}
					m_Downloading = false;
				}
				if (!File.Exists (sSavePath)) {
					//Run OnFailed
					try {
						OnFailedCallback callback = m_OnFailed [loaderIndex];
						if (callback != null) {
							callback (sPath, sSavePath + " (not exist)");
						}
					} catch (Exception e) {
						Debug.LogException (e);
					}
					DestroySelf ();
					yield break;
				}
				string sObjectName = GetObjectNameFromPath (sPath);
				if (!m_IsUnlimitDownload) {
					int iMaxAssetBundleCanUse = m_MaxAssetBundleCanUse;
					while (iMaxAssetBundleCanUse <= m_UseAssetBundleAmount) {
						yield return new WaitForEndOfFrame ();
					}
					m_UseAssetBundleAmount++;
				}
				m_AssetBundleLoading = true;
				AssetBundle assetBundle = null;
				// runtime_download entries only download; no bundle is opened, and they finish
				// with a null object.
				if (sPath != "runtime_download") {
					PreloadShaderAssetBundle ();
					assetBundle = GetAssetBundle (sInPath);
					if (assetBundle == null) {
						yield return StartCoroutine (AsyncLoadFSAssetBundle (sInPath, sSavePath));
						assetBundle = GetAssetBundle (sInPath);
					}
				}
				if (assetBundle != null) {
					yield return StartCoroutine (GuessAsyncLoadObjectFromAssetBundle (loaderIndex, assetBundle, sObjectName, tGuess));
				}
				try {
					// A loader released while loading calls no callback.
					if (!m_Released) {
						if (m_Res [loaderIndex] != null || sPath == "runtime_download") {
							try {
								OnFinishCallback callback = m_OnFinish [loaderIndex];
								if (callback != null) {
									callback (sPath, m_Res [loaderIndex]);
								}
							} catch (Exception e) {
								Debug.LogException (e);
							}
						} else {
							try {
								OnFailedCallback callback = m_OnFailed [loaderIndex];
								if (callback != null) {
									callback (sPath, sSavePath + " (not assetbundle) " + this.GetInstanceID());
								}
							} catch (Exception e) {
								Debug.LogException (e);
							}
						}
					}
				} catch (Exception e) {
					Debug.LogException (e);
				} finally {
					// The bundle slot is returned in finally even if a callback throws.
					if (!m_IsUnlimitDownload) {
						m_UseAssetBundleAmount--;
					}
					m_AssetBundleLoading = false;
				}
			}
		}
		DestroySelf ();
	}

	/// <summary>
	/// Queues every server RuntimeBundle key without a local file, ordered by substring: "Scenes",
	/// "Texture3", "Model", "Warrior", then the rest. The first matching category wins, and the
	/// first download starts at once.
	/// </summary>
	public static void StartRuntimeDownload ()
	{
		JSONObject json_asset_bundle = VersionChecker.m_ServerVersion ["RuntimeBundle"].Obj;
		m_RuntimeAllList.Clear ();
		List<string> outList = m_RuntimeAllList;
		List<string> scenes = new List<string> ();
		List<string> models = new List<string> ();
		List<string> heros = new List<string> ();
		List<string> texture3 = new List<string> ();
		List<string> others = new List<string> ();
		foreach (var singleValue in json_asset_bundle) {
			string sBundle = singleValue.Key;
			string sSavePath = VersionChecker.GetSavePath (sBundle);
			if (File.Exists (sSavePath))
				continue;
			if (sBundle.IndexOf ("Scenes") >= 0) {
				scenes.Add (sBundle);
			} else if(sBundle.IndexOf ("Texture3") >= 0) {
				texture3.Add (sBundle);
			} else if (sBundle.IndexOf ("Model") >= 0) {
				models.Add (sBundle);
			} else if (sBundle.IndexOf ("Warrior") >= 0) {
				heros.Add (sBundle);
			} else {
				others.Add (sBundle);
			}
		}
		outList.AddRange (scenes);
		outList.AddRange (texture3);
		outList.AddRange (models);
		outList.AddRange (heros);
		outList.AddRange (others);
		Debug.Log ("runtimedownload " + outList.Count);
		RuntimeDownloadNext ();
	}

	/// <summary>
	/// Emptying the queue stops further downloads from being started.
	/// </summary>
	public static void StopRuntimeDownload ()
	{
		m_RuntimeAllList.Clear ();
	}

	/// <summary>
	/// Skips keys already loading or already on disk, then starts one loader for the head key and
	/// stops. The callbacks pop the head and call this again, so downloads run one at a time.
	/// </summary>
	private static void RuntimeDownloadNext ()
	{
		if (m_RuntimeAllList.Count < 1)
			return;
		while (m_RuntimeAllList.Count > 0) {
			string bundleName = m_RuntimeAllList [0];
			if (m_Loading != null && m_Loading.ContainsKey (bundleName)) {
				m_RuntimeAllList.RemoveAt (0);
				continue;
			}
			string sSavePath = VersionChecker.GetSavePath (bundleName);
			if (File.Exists (sSavePath)) {
				m_RuntimeAllList.RemoveAt (0);
				continue;
			}
			ResourceLoader.RealAddLoader ("runtime_download", bundleName, OnRuntimeDownloadOneFinished, OnRuntimeDownloadOneFailed);
			break;
		}
	}

	/// <summary>
	/// Success and failure both pop the head, so a failed bundle is not retried in this run.
	/// </summary>
	private static void OnRuntimeDownloadOneFinished (string sResPath, object o)
	{
		m_RuntimeAllList.RemoveAt (0);
		RuntimeDownloadNext ();
	}

	private static void OnRuntimeDownloadOneFailed (string sResPath, string sError)
	{
		m_RuntimeAllList.RemoveAt (0);
		RuntimeDownloadNext ();
	}

	/// <summary>
	/// Keeps at most 10 keys by dropping the oldest one.
	/// </summary>
	public static void AddUnlimitDownloadKey (string sKey)
	{
		if (m_UnlimitDownloadKey.Count >= 10) {
			m_UnlimitDownloadKey.RemoveAt (0);
		}
		m_UnlimitDownloadKey.Add (sKey);
	}

	public static void ClearUnlimitDownloadKey ()
	{
		m_UnlimitDownloadKey.Clear ();
	}

	public static void DelUnlimitDownloadKey (string sKey)
	{
		m_UnlimitDownloadKey.Remove (sKey);
	}

	/// <summary>
	/// Substring match against every key; an empty list gives false.
	/// </summary>
	public static bool CheckIsUnlimitDownloadPath (string sPath)
	{
		foreach (string sKey in m_UnlimitDownloadKey) {
			if (sPath.IndexOf (sKey) >= 0) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// When full, the key evicted is whichever the dictionary enumerates first.
	/// </summary>
	public static void AddThreadPriorityKey (string sKey, ThreadPriority priority)
	{
		if (m_ThreadPriorityKey.Count >= 10) {
			m_ThreadPriorityKey.Remove (new List<string> (m_ThreadPriorityKey.Keys) [0]);
		}
		m_ThreadPriorityKey [sKey] = priority;
	}

	public static void ClearThreadPriorityKey ()
	{
		m_ThreadPriorityKey.Clear ();
	}

	public static void DelThreadPriorityKey (string sKey)
	{
		m_ThreadPriorityKey.Remove (sKey);
	}

	/// <summary>
	/// The first key found in enumeration order wins; with no match the priority is Low.
	/// </summary>
	public static ThreadPriority CheckThreadPriorityPath (string sPath)
	{
		foreach (KeyValuePair<string,ThreadPriority> entry in m_ThreadPriorityKey) {
			string sKey = entry.Key;
			if (sPath.IndexOf (sKey) >= 0) {
				return entry.Value;
			}
		}
		return ThreadPriority.Low;
	}

	/// <summary>
	/// Only affects loaders currently downloading with WWW; "All" matches every loader, and the
	/// HTTP thread path is not changed.
	/// </summary>
	public static void SetThreadProrityByKey (string sKey, ThreadPriority priority)
	{
		if (m_Loading != null) {
			foreach (KeyValuePair<string, ResourceLoader> entry in m_Loading) {
				try {
					ResourceLoader loader = entry.Value;
					if (loader != null) {
						WWW www = loader.m_WWW;
						if (www != null) {
							List<string> lstPath = loader.m_Path;
							for (int ii = 0; ii < lstPath.Count; ii++) {
								string sPath = lstPath [ii];
								if (sKey == "All" || sPath.IndexOf (sKey) >= 0) {
									www.threadPriority = priority;
									break;
								}
							}
						}
					}
				} catch (Exception e) {
					Debug.LogException (e);
				}
			}
		}
	}

	/// <summary>
	/// Restores each matching WWW to its loader's own m_Priority.
	/// </summary>
	public static void ResetThreadProrityByKey (string sKey)
	{
		if (m_Loading != null) {
			foreach (KeyValuePair<string, ResourceLoader> entry in m_Loading) {
				try {
					ResourceLoader loader = entry.Value;
					if (loader != null) {
						WWW www = loader.m_WWW;
						if (www != null) {
							List<string> lstPath = loader.m_Path;
							for (int ii = 0; ii < lstPath.Count; ii++) {
								string sPath = lstPath [ii];
								if (sKey == "All" || sPath.IndexOf (sKey) >= 0) {
									www.threadPriority = loader.m_Priority;
									break;
								}
							}
						}
					}
				} catch (Exception e) {
					Debug.LogException (e);
				}
			}
		}
	}

	/// <summary>
	/// Both callbacks are required. A loader for the same bundle key is reused, and its unlimit and
	/// priority settings come from the first path only. Returns a handle of instance ID followed by
	/// index, such as "-12340" for ID -1234 and index 0, which SetState accepts.
	/// </summary>
	private static string RealAddLoader (string sPath, string sInPack, OnFinishCallback onFinish, OnFailedCallback onFailed)
	{
		if (onFinish == null || onFailed == null) {
			throw new Exception (sPath + " callback can not be null");
		}
		if (m_Loading == null) {
			m_Loading = new Dictionary<string, ResourceLoader> ();
		}
		ResourceLoader loader = null;
		if (m_Loading.ContainsKey (sInPack)) {
			loader = m_Loading [sInPack];
		} else {
			GameObject parent = new GameObject (GLOBAL_LOADER_OBJECT + "_" + sInPack.Replace ("/", "_"));
			DontDestroyOnLoad (parent);
			loader = parent.AddComponent<ResourceLoader> ();
			loader.m_ResInPath = sInPack;
			m_Loading [sInPack] = loader;
			loader.m_IsUnlimitDownload = CheckIsUnlimitDownloadPath (sPath);
			loader.m_Priority = CheckThreadPriorityPath (sPath);
		}
		loader.m_Path.Add (sPath);
		loader.m_Res.Add (null);
		loader.m_OnFailed.Add (onFailed);
		loader.m_OnFinish.Add (onFinish);
		int idx = loader.m_Path.Count - 1;
		String sIndex = string.Format ("{0}{1}", loader.GetInstanceID (), idx);
		loader.m_State [sIndex] = true;
		return sIndex;
	}

	/// <summary>
	/// Public entry for asynchronous loads; the bundle key comes from InPack.
	/// </summary>
	public static string AddLoader (String sPath, OnFinishCallback onFinish, OnFailedCallback onFailed)
	{
		return RealAddLoader (sPath, InPack (sPath), onFinish, onFailed);
	}

	/// <summary>
	/// Returns the active loader for the path's bundle key, or null.
	/// </summary>
	public static ResourceLoader GetLoader (String sPath)
	{
		String sInPack = InPack (sPath);
		if (m_Loading != null) {
			if (m_Loading.ContainsKey (sInPack)) {
				return m_Loading [sInPack];
			}
		}
		return null;
	}

	/// <summary>
	/// The indexer throws for an uncached key; that exception is caught and logged.
	/// </summary>
	public static void RemoveAsyncLoadAssetBundle (String sPath)
	{
		try {
			String sInPack = InPack (sPath);
			String sSavePath = "";
			sSavePath = VersionChecker.GetSavePath (sInPack);
			var it = m_AsyncLoadAssetBundle [sInPack];
			if (it != null) {
				it.Unload (false);
			}
			m_AsyncLoadAssetBundle.Remove (sInPack);
		} catch (Exception e) {
			Debug.LogException (e);
		}
	}

	/// <summary>
	/// Unknown handles are ignored. Setting false destroys the loader once no handle is still true,
	/// which cancels the shared load for every requester.
	/// </summary>
	public void SetState (string sIndex, bool state)
	{
		if (!m_State.ContainsKey (sIndex)) {
			return;
		}
		m_State [sIndex] = state; //判断当前引用，是否全部处于 停止状态，如果是 销毁
		if (state)
		{
			return;
		}
		foreach (KeyValuePair<string, bool> entry in m_State) {
			if (entry.Value) {
				return;
			}
		}
		DestroySelf ();
	}

	/// <summary>
	/// Finds the loader through the path's bundle key and passes the handle on.
	/// </summary>
	public static void SetLoaderState (string sPath, string sIndex, bool state)
	{
		string sPackPath = InPack (sPath);
		if (m_Loading != null) {
			if (m_Loading.ContainsKey (sPackPath)) {
				ResourceLoader loader = m_Loading [sPackPath];
				loader.SetState (sIndex, state);
			}
		}
	}

	/// <summary>
	/// Cancels every request that shares the path's bundle, without calling any callback.
	/// </summary>
	public static void CancelLoader (string sPath)
	{
		string sPackPath = InPack (sPath);
		if (m_Loading != null) {
			if (m_Loading.ContainsKey (sPackPath)) {
				ResourceLoader loader = m_Loading [sPackPath];
				loader.DestroySelf ();
			}
		}
	}


	/// <summary>
	/// Destroys every loader whose bundle key contains the substring; the dictionary is copied
	/// because DestroySelf removes entries.
	/// </summary>
	public static void CancelLoaderByKey (string sKey)
	{
		try {
			if (m_Loading != null) {
				Dictionary<string, ResourceLoader> tmp = new Dictionary<string, ResourceLoader> (m_Loading);
				foreach (KeyValuePair<string, ResourceLoader> entry in tmp) {
					try {
						string sTmpPath = entry.Key;
						ResourceLoader loader = entry.Value;
						if (sTmpPath.IndexOf (sKey) >= 0 && loader != null) {
							loader.DestroySelf ();
						}
					} catch (Exception e) {
						Debug.LogException (e);
					}
				}
			}
		} catch (Exception e) {
			Debug.LogException (e);
		}
	}

	public static void CancelMapLoader ()
	{
		CancelLoaderByKey ("Scenes/Map");
	}

	/// <summary>
	/// Activates held operations first, destroys every loader, then resets all three counters to 0
	/// so new loads cannot wait on slots left behind.
	/// </summary>
	public static void StopAllAsyncLoad ()
	{
		ResourceLoader.ActiveAllLoader ();
		try {
			if (m_Loading != null) {
				Dictionary<string, ResourceLoader> tmp = new Dictionary<string, ResourceLoader> (m_Loading);
				foreach (KeyValuePair<string, ResourceLoader> entry in tmp) {
					try {
						ResourceLoader loader = entry.Value;
						if (loader != null) {
							loader.DestroySelf ();
						}
					} catch (Exception e) {
						Debug.LogException (e);
					}
				}
			}
		} catch (Exception e) {
			Debug.LogException (e);
		}
		if (m_Loading != null) {
			m_Loading.Clear ();
		}
		m_UseAsyncLoadAmount = 0;
		m_UseAssetBundleAmount = 0;
		m_UseDownloadAmount = 0;
	}

	/// <summary>
	/// Returns the path unchanged; object names inside bundles are looked up by the full path.
	/// </summary>
	public static string GetObjectNameFromPath (string sPath)
	{
		return sPath;
	}

	/// <summary>
	/// Loads the shader bundle once, synchronously, under the same version rule as other bundles;
	/// it is kept until UnloadAllAssetBundle.
	/// </summary>
	public static void PreloadShaderAssetBundle ()
	{   
		if (m_ShaderBundle != null)
			return;		
		string sPath = "Prefabs/ShaderMgr"; 
		string sInPack = InPack (sPath);      
		bool bIsCurrentVersion = IsCurrentVersion (sPath);
		bool bIsStreamingAssetsHasBundle = VersionChecker.IsStreamingAssetsHasBundle (sInPack);
		if (!bIsCurrentVersion || bIsStreamingAssetsHasBundle) {
			String sSavePath = VersionChecker.GetSavePath (sInPack);
			m_ShaderBundle = CreateFromFile (sSavePath);
		}
	}

	/// <summary>
	/// Calls a Java method named LoadFromAssets on the Android current activity and returns its
	/// bytes.
	/// </summary>
	public static byte[] LoadFromAssets (string sPath)
	{
		AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");
		return jo.Call<Byte[]> ("LoadFromAssets", sPath);
	}

	public static string GetPlatTexturePath (string sPath)
	{
		return sPath;
	}

	public static byte[] LoadBytesFromAssets (string sPath)
	{
		return LoadFromAssets (sPath);
	}

	/// <summary>
	/// Images narrower than 100 pixels are rejected and give null; empty or missing bytes also give
	/// null.
	/// </summary>
	public static Texture2D LoadTextureFromAssets (string sPath)
	{
		byte[] bs = null;
		Texture2D tex = null;
		sPath = GetPlatTexturePath (sPath);
		bs = LoadBytesFromAssets (sPath);
		if ((bs != null) && (bs.Length > 0)) {
			tex = new Texture2D (2, 2, TextureFormat.ARGB32, false, true);
			tex.LoadImage (bs);
			//avoid invalid png
			if (tex.width < 100) {
				return null;
			}
		}
		return tex;
	}

	/// <summary>
	/// Reads from Config.CACHE_SAVE_PATH + path; an image narrower than 100 pixels also has its
	/// cached file deleted.
	/// </summary>
	public static Texture2D LoadTextureFromSavePath (string sPath)
	{
		byte[] bs = null;
		Texture2D tex = null;
		sPath = GetPlatTexturePath (sPath);
		string sFile = Config.CACHE_SAVE_PATH + sPath;
		if (File.Exists (sFile)) {
			bs = File.ReadAllBytes (sFile);
		}
		if ((bs != null) && (bs.Length > 0)) {
			tex = new Texture2D (2, 2, TextureFormat.ARGB32, false, true);
			tex.LoadImage (bs);
			//avoid invalid png
			if (tex.width < 100) {
				File.Delete (sFile);
				return null;
			}
		}
		return tex;
	}

	/// <summary>
	/// Counts active loaders, their finish and failure callbacks together, and cached bundles.
	/// </summary>
	public static string GetDebugInfo ()
	{
		int iCallbacks = 0;
		int iLoader = 0;
		if (m_Loading != null) {
			iLoader = m_Loading.Count;
			foreach (KeyValuePair<string, ResourceLoader> entry in m_Loading) {
				ResourceLoader loader = entry.Value;
				if (loader != null) {
					iCallbacks += loader.m_OnFinish.Count;
					iCallbacks += loader.m_OnFailed.Count;
				}
			}
		}
		return string.Format ("loader:{0} loader_callback:{1} ab:{2}", iLoader, iCallbacks, m_AsyncLoadAssetBundle.Count);
	}

	/// <summary>
	/// Lists every cached bundle and every pending create request by key.
	/// </summary>
	public static string GetDebugInfo2 ()
	{
		StringBuilder builder = new StringBuilder ();
		builder.AppendFormat ("ab:{0}\n", m_AsyncLoadAssetBundle.Count);
		foreach (KeyValuePair<string, AssetBundle> entry in m_AsyncLoadAssetBundle) {
			builder.AppendFormat ("assetbundle: {0} {1}\n", entry.Key, entry.Value);
		}
		foreach (KeyValuePair<string, AssetBundleCreateRequest> entry in m_AsyncRequest) {
			builder.AppendFormat ("request: {0} {1}\n", entry.Key, entry.Value);
		}
		return builder.ToString ();
	}
}
