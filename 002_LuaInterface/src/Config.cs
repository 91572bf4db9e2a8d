using UnityEngine;

/// <summary>
/// Build and run settings shared by both assemblies. Firstpass reads PLATFORM_INFO_PATH,
/// DEBUG_EDITOR, DEBUG_WINDOWS and APP_VERSION by reflection, so those keep their names and kinds
/// (one property, three fields). Server addresses are plain static fields so that each machine can
/// point them elsewhere; paths are worked out from the Application paths on every read.
/// </summary>
public class Config
{
    #region debug
    // In the editor, behave as a device build: load from bundles, download over HTTP and log in
    // through the platform's account server instead of the LAN test server.
    public static bool DEBUG_EDITOR = true;
    // A Windows player build that talks to the LAN test server: no speed test, and a missing
    // config falls back to the default server list.
    public static bool DEBUG_WINDOWS = false;
    // 调试模式: heartbeats are sent but no reply is waited for, so a break point never drops the link.
    public static bool DEBUG_MODE = false;
    // In the editor, a script package that is missing is not reported; the local scripts are used.
    public static bool USE_LOCAL_SCRIPT = false;
    // Ignore the saved local version file, so every script package is checked again.
    public static bool NO_LOCALVERSION = false;
    #endregion

    #region game
    public static string GAME_NAME = "lq";
    // Sent with the login as "ver".
    public static string APP_VERSION = "1.0.0";
    // Channel builds with their own logo and loading backgrounds replace them at start-up.
    public static bool NEED_REPLACE_RES = true;
    // Scenes live under this resource folder, for example "Scenes/Map".
    public static string SCENE_DIR = "Scenes";
    #endregion

    #region state
    // 新手战斗: the tutorial fight loads everything from Resources, whatever the versions say.
    public static bool m_IsXinShouFight = false;
    // Skip the version check once; Launcher clears it as soon as it has read it.
    public static bool m_DontCheck = false;
    // Answered by libs.only when the Lua VM starts.
    public static bool m_IsLowMemoryDevice = false;
    public static bool m_IsLowEffectDevice = false;
    #endregion

    #region server
    // 更新服务器: the patch/CDN server. Its patch folder holds the config, the bundles and the
    // speed test files: UPDATE_URL + "patch/" + GAME_NAME + "/".
    public static string UPDATE_URL = "http://127.0.0.1:18080/";
    // Set by the version check when the server config sends updates to another server of the same
    // form as UPDATE_URL; null until then.
    public static string THE_UPDATE_URL = null;

    /// <summary>
    /// The patch folders as built in, mirrors in order, each ending with "/".
    /// </summary>
    public static string[] RAW_PATCH_URL_LIST
    {
        get
        {
            return new string[] { UPDATE_URL + "patch/" + GAME_NAME + "/" };
        }
    }

    /// <summary>
    /// The patch folders in use: the one on THE_UPDATE_URL once the config has named it, else the
    /// built-in list.
    /// </summary>
    public static string[] PATCH_URL_LIST
    {
        get
        {
            if (string.IsNullOrEmpty(THE_UPDATE_URL))
            {
                return RAW_PATCH_URL_LIST;
            }
            return new string[] { THE_UPDATE_URL + "patch/" + GAME_NAME + "/" };
        }
    }

    public static string PATCH_URL
    {
        get
        {
            return PATCH_URL_LIST[0];
        }
    }

    // Gzipped JSON in the patch folder: versions, server list and notice.
    public static string CONFIG_FILE = "config.json.gz";
    #endregion

    #region script
    // Script packages: the index and the data, each shipped as name + "_zip".
    public static string SCRIPT_INFO_FILE = "script_info";
    public static string SCRIPT_FILE = "script_data";
    public static string ZIP_PWD = "lq@script";
    // DES key (8 bytes) and IV for encrypted script text.
    public static string LUA_DES_KEY = "lqscript";
    public static byte[] LUA_DES_RGBIV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
    #endregion

    #region path
    /// <summary>
    /// The channel's platform info file (GameName=, OS=, PlatformName=...), read from the app's
    /// packaged assets.
    /// </summary>
    public static string PLATFORM_INFO_PATH
    {
        get
        {
            return "platform_info.txt";
        }
    }

    /// <summary>
    /// Folder of the script packages shipped with the app. On Android it is read through the
    /// activity's assets, elsewhere from the StreamingAssets folder on disk. No trailing "/".
    /// </summary>
    public static string LUA_PATCH_PATH
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return "luapatch";
            }
            return Application.streamingAssetsPath + "/luapatch";
        }
    }

    /// <summary>
    /// StreamingAssets as a URL for WWW, ending with "/". Android's path is already a jar: URL.
    /// </summary>
    public static string STREAMING_ASSETS_PATH
    {
        get
        {
            string sPath = Application.streamingAssetsPath;
            if (sPath.IndexOf("://") < 0)
            {
                sPath = "file://" + sPath;
            }
            return sPath + "/";
        }
    }

    // Downloaded bundles and the download lock and log.
    public static string SAVE_PATH
    {
        get
        {
            return Application.persistentDataPath + "/";
        }
    }

    // ConfigIni's JSON files.
    public static string CONFIG_SAVE_PATH
    {
        get
        {
            return Application.persistentDataPath + "/config/";
        }
    }

    // Files fetched at run time that win over the packaged ones, such as a channel's logo.
    public static string CACHE_SAVE_PATH
    {
        get
        {
            return Application.persistentDataPath + "/cache/";
        }
    }
    #endregion
}
