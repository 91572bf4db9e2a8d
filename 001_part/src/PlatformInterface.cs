/*
 * Picks one platform-specific subclass by reflection, using a class name built from the platform
 * and OS strings. It then gives the game one entry point for login, payment and role-report calls,
 * which subclasses override. Startup goes through an Init* method: each produces key=value text,
 * parses GameName, OS, PlatformName, YWChannelCode and PackageName, and passes them to
 * InitSharedInstance. InitSharedInstance stores the singleton in m_Interface and then calls
 * CreateMessageObject to attach a PlatformMessage component to a persistent GameObject.
 * GetSharedInstance, GetMessageObject and GetLoginJSON read this shared state, so before
 * initialisation they return null or throw. Project types such as Config and ResourceLoader are
 * reached by name through reflection.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.IO;
using System.Text;
using Boomlagoon.JSON;

public class PlatformInterface
{
    /// <summary>
    /// The singleton. It is replaced only when InitSharedInstance resolves a class different from
    /// the current instance's type.
    /// </summary>
    protected static PlatformInterface  m_Interface = null;
    /// <summary>
    /// Set only by CreateMessageObject, which runs in play mode alone, so it stays null otherwise.
    /// </summary>
    protected static PlatformMessage    m_Message = null;
    protected bool m_Inited = false;
    private string m_GameName;
    private string m_OS;
    private string m_PlatformName;
    /// <summary>
    /// Sent as "args" in every login payload and replaced as a whole by SetLoginArgsJSON.
    /// </summary>
    public JSONObject m_LoginArgs = new JSONObject();

    /// <summary>
    /// Name of the GameObject that hosts the message components. It is found by this name, so an
    /// existing object with the name is reused.
    /// </summary>
    public static string PLATFORM_MESSAGE_OBJECT = "GamePlatform";

    /// <summary>
    /// Returns the name unchanged. Every class name built for reflection passes through here.
    /// </summary>
    private static string AdjustClsName(string sClsName)
    {
        return sClsName;
    }

    /// <summary>
    /// Calls ResourceLoader.LoadFromAssets(string) by reflection, public or not, and casts the
    /// result to byte[]. A missing type or method throws.
    /// </summary>
    public static byte[] LoadFromAssets(string sPath)
    {
        // 如果是分开的，那用动态加载
        Type resourceLoaderType = Types.GetType("ResourceLoader", "Assembly-CSharp");
        MethodInfo infoLoadFromAssets = resourceLoaderType.GetMethod("LoadFromAssets", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        return (byte[])infoLoadFromAssets.Invoke(null, new object[] { sPath });
    }

    /// <summary>
    /// Gets the asset path from the static property Config.PLATFORM_INFO_PATH, loads that asset as
    /// UTF-8 text and strips a leading byte-order mark. A missing Config type or property is not
    /// caught here.
    /// </summary>
    public static string LoadGamePlatformConfig()
    {
        Type configType = Types.GetType("Config", "Assembly-CSharp");
        PropertyInfo infopro = configType.GetProperty("PLATFORM_INFO_PATH", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        MethodInfo infoGet = infopro.GetGetMethod();
        string value = (string)infoGet.Invoke(null, null);

        string s = string.Empty;
        
        try
        {
            // Any failure while loading or decoding is swallowed, and the empty string makes the
            // caller fall back to built-in settings.
            byte[] bs = LoadFromAssets(value);
            s = System.Text.Encoding.UTF8.GetString(bs);
        }
        catch (System.Exception) { }

        char[] cs = s.ToCharArray();
        if (cs.Length > 0 && cs[0] == 0xFEFF)
        {
            s = new string(cs, 1, cs.Length - 1);
        }

        return s;
    }

    /// <summary>
    /// Parses the loaded config and initialises the singleton. With no config, it uses built-in
    /// internal-test text, or a second built-in set when running in the editor with the static bool
    /// Config.DEBUG_EDITOR true.
    /// </summary>
    public static PlatformInterface InitSharedInstanceByConfigFile()
    {
        string s = LoadGamePlatformConfig();

        if (string.IsNullOrEmpty(s))
        {
            //下面字符串用于研发内部测试eclipse下apk包 
            s = "GameName=LQ\n" +
                "OS=Test\n" +
                "PlatformName=Internal\n" +
                "YWChannelCode=FairyTail001\n" +
                "PackageName=com.example.fairytail.internaltest";

            // This reflection runs only when no config was loaded; a missing DEBUG_EDITOR field
            // throws.
            Type configType = Types.GetType("Config", "Assembly-CSharp");
            FieldInfo infoDEBUG_EDITORValue = null;
            infoDEBUG_EDITORValue = configType.GetField("DEBUG_EDITOR", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            //编辑器下走Shijiu通道打包
            if (Application.isEditor && (bool)infoDEBUG_EDITORValue.GetValue(null))
            {
                s = "GameName=SJ\n" +
                    "OS=Windows\n" +
                    "PlatformName=Meldarix\n" +
                    "YWChannelCode=FairyTail001\n" +
                    "PackageName=com.example.fairytail";
            }
        }

        StringReader reader = new StringReader(s);

        string GameName = string.Empty;
        string platformName = string.Empty;
        string os = string.Empty;
        string YWChannelCode = string.Empty;
        string PackageName = string.Empty;
        string line = reader.ReadLine();
        // Parsing stops at the first empty line, so any lines after a blank one are ignored. Only
        // the first two pieces of each split are used, so "A=b=c" gives "b". Spaces are removed
        // everywhere, so "OS = Win 10" gives "Win10". Lines without '=' and unknown keys are
        // skipped, and a missing key stays empty.
        while (!string.IsNullOrEmpty(line))
        {
            string[] vs = line.Split(new char[] { '=' });
            if (vs.Length >= 2)
            {
                string key = vs[0].Replace(" ", string.Empty);
                string value = vs[1].Replace(" ", string.Empty);

                if (key == "GameName")
                {
                    GameName = value;
                }
                else if (key == "OS")
                {
                    os = value;
                }
                else if (key == "PlatformName")
                {
                    platformName = value;
                }
                else if (key == "YWChannelCode")
                {
                    YWChannelCode = value;
                }
                else if (key == "PackageName")
                {
                    PackageName = value;
                }
            }
            line = reader.ReadLine();
        }
        reader.Close();
        return InitSharedInstance(GameName, platformName, os, YWChannelCode, PackageName);
    }

    /// <summary>
    /// Uses the same parsing as InitSharedInstanceByConfigFile but always feeds it the built-in
    /// internal-test settings.
    /// </summary>
    public static PlatformInterface InitInternalTestPlatform()
    {
        string s = string.Empty;
        
        if (s == string.Empty)
        {
            s = "GameName=LQ\n" +
                "OS=Test\n" +
                "PlatformName=Internal\n" +
                "YWChannelCode=FairyTail001\n" +
                "PackageName=com.example.fairytail.internaltest";
        }

        StringReader reader = new StringReader(s);

        string GameName = string.Empty;
        string platformName = string.Empty;
        string os = string.Empty;
        string YWChannelCode = string.Empty;
        string PackageName = string.Empty;
        string line = reader.ReadLine();
        while (!string.IsNullOrEmpty(line))
        {
            string[] vs = line.Split(new char[] { '=' });
            if (vs.Length >= 2)
            {
                string key = vs[0].Replace(" ", string.Empty);
                string value = vs[1].Replace(" ", string.Empty);

                if (key == "GameName")
                {
                    GameName = value;
                }
                else if (key == "OS")
                {
                    os = value;
                }
                else if (key == "PlatformName")
                {
                    platformName = value;
                }
                else if (key == "YWChannelCode")
                {
                    YWChannelCode = value;
                }
                else if (key == "PackageName")
                {
                    PackageName = value;
                }
            }
            line = reader.ReadLine();
        }
        reader.Close();
        return InitSharedInstance(GameName, platformName, os, YWChannelCode, PackageName);
    }
    
    /// <summary>
    /// Same parsing with fixed settings whose OS is XinShouFight, so the class looked up is the
    /// platform name followed by XinShouFightPlatform.
    /// </summary>
    public static PlatformInterface InitXinShouFightPlatform()
    {
        string s = "GameName=Game\n" +
            "OS=XinShouFight\n" +
            "PlatformName=Meldarix\n" +
            "YWChannelCode=FairyTail001\n" +
            "PackageName=com.example.fairytail.internaltest";

        StringReader reader = new StringReader(s);

        string GameName = string.Empty;
        string platformName = string.Empty;
        string os = string.Empty;
        string YWChannelCode = string.Empty;
        string PackageName = string.Empty;
        string line = reader.ReadLine();
        while (!string.IsNullOrEmpty(line))
        {
            string[] vs = line.Split(new char[] { '=' });
            if (vs.Length >= 2)
            {
                string key = vs[0].Replace(" ", string.Empty);
                string value = vs[1].Replace(" ", string.Empty);

                if (key == "GameName")
                {
                    GameName = value;
                }
                else if (key == "OS")
                {
                    os = value;
                }
                else if (key == "PlatformName")
                {
                    platformName = value;
                }
                else if (key == "YWChannelCode")
                {
                    YWChannelCode = value;
                }
                else if (key == "PackageName")
                {
                    PackageName = value;
                }
            }
            line = reader.ReadLine();
        }
        reader.Close();
        return InitSharedInstance(GameName, platformName, os, YWChannelCode, PackageName);
    }

    /// <summary>
    /// Does nothing before a singleton exists or outside play mode. It keeps the host object across
    /// scene loads and adds two components by name. For example, GameName LQ, PlatformName Internal
    /// and OS Test give InternalTestPlatformMessage and LQInternalTestGamePlatform.
    /// </summary>
    public static void CreateMessageObject()
    {
        if (m_Interface == null)
        {
            return;
        }

        if (!Application.isPlaying)
        {
            return;
        }

        string sGameName = m_Interface.m_GameName;
        string sPlatform = m_Interface.m_PlatformName;
        string sOS = m_Interface.m_OS;

        GameObject platformObj = GameObject.Find(PLATFORM_MESSAGE_OBJECT);
        if (platformObj == null)
        {
            platformObj = new GameObject(PLATFORM_MESSAGE_OBJECT);
        }

        //不随着new scene 删除 mono对象
        GameObject.DontDestroyOnLoad(platformObj);

        string sClsName = AdjustClsName(sPlatform + sOS + "PlatformMessage");
        // Both components are added only when the message component is absent, so repeated
        // initialisation with the same names adds nothing.
        if (platformObj.GetComponent(sClsName) == null)
        {        
            // The component is added by name and cast with as, so a class that is not a
            // PlatformMessage gives null here.
            m_Message = platformObj.AddComponent(sClsName) as PlatformMessage;
            m_Message.SetPlatformInterface(m_Interface);

            //厂商存在消息回调的情况，比如支付和初始化回调，所以直接加一个组件
            platformObj.AddComponent(sGameName + sPlatform + sOS + PLATFORM_MESSAGE_OBJECT);
        }
    }

    ///  <summary>
    /// 初始化对应厂商工厂类
    /// 根据游戏名字+厂商名字+ 操作系统名 创建对应的工厂实例
    /// </summary>
    /// <param name="sGameName"></param>
    /// <param name="sPlatform"></param>
    /// <param name="sOS"></param>
    public static PlatformInterface InitSharedInstance(string sGameName, string sPlatform, string sOS, string sYWChannelCode = "", string sPackageName = "")
    {
        // YWCode 保存全局信息
        AppInfo.m_YWChannelCode = sYWChannelCode;
        // Both AppInfo statics are set before the class lookup, so they hold the new values even
        // if the lookup below throws.
        AppInfo.m_ThePackageName = sPackageName;
        // The class name uses PlatformName and OS but not GameName; for example, Internal and Test
        // give InternalTestPlatform.
        string sClsName = AdjustClsName(sPlatform + sOS + "Platform");
        // 类对象
        Type cls = Types.GetType(sClsName, "Assembly-CSharp");
        // Searches the main script assembly first, then the first-pass one. If neither has the
        // class, cls stays null and the next use of it throws.
        if (cls == null)
        {
            cls = Types.GetType(sClsName, "Assembly-CSharp-firstpass");
        }
        // An instance of the resolved class is kept, so its login args and inited flag survive
        // re-initialisation. Otherwise a new instance is made with the parameterless constructor.
        if (m_Interface == null)
        {
            // 创建实例
            m_Interface = cls.Assembly.CreateInstance(sClsName) as PlatformInterface;
        }
        else if (m_Interface.GetType() != cls)
        {
            m_Interface = cls.Assembly.CreateInstance(sClsName) as PlatformInterface;
        }

        // The names are overwritten on every call, even when the instance is kept.
        m_Interface.m_GameName = sGameName;
        m_Interface.m_PlatformName =  sPlatform;
        m_Interface.m_OS = sOS;

        // CreateMessageObject reads the names just set, so it must run after them.
        PlatformInterface.CreateMessageObject();

        return m_Interface;
    }

    /// <summary>
    /// 获取对应的平台的PlatformInterface的静态单例对象
    /// </summary>
    /// <returns></returns>
    public static PlatformInterface GetSharedInstance()
    {
        return m_Interface;
    }

    /// <summary>
    /// 获取平台消息对象
    /// </summary>
    public static PlatformMessage GetMessageObject()
    {
        return m_Message;
    }

    /// <summary>
    /// 通过厂商名和操作系统 获得渠道信息
    /// </summary>
    public static AppInfo GetAppInfo(string sGameName, string sPlatform, string sOS)
    {
        // Unlike the platform class, this name includes GameName: GameName, PlatformName, OS, then
        // AppInfo. A new instance is created on every call and must implement AppInfoInterface.
        string sClsName = sGameName + sPlatform + sOS + "AppInfo";
        Type cls = Types.GetType(sClsName, "Assembly-CSharp");
        if (cls == null)
        {
            cls = Types.GetType(sClsName, "Assembly-CSharp-firstpass");
        }
        AppInfoInterface obj = cls.Assembly.CreateInstance(sClsName) as AppInfoInterface;
        return obj.GetAppInfo();
    }

    public static JSONObject GetLoginJSON()
    {
        // Throws NullReferenceException before InitSharedInstance has run.
        return m_Interface.InternalGetLoginJSON();
    }

    public AppInfo GetAppInfo()
    {
        return GetAppInfo(m_GameName, m_PlatformName, m_OS);
    }

    public PlatformInterface() { }

    public virtual string GetPackageName()
    {
        // Goes through reflection and creates a new AppInfo on every call.
        AppInfo info = GetAppInfo();
        return info.m_PackageName;
    }

    public virtual string GetOS()
    {
        return m_OS;
    }

    public virtual string GetPlatformName()
    {
        return m_PlatformName;
    }

    public virtual string GetGameName()
    {
        return m_GameName;
    }

    public virtual void SetUserId(string sUserId)
    {
    }

    public virtual string GetUserId()
    {
        return string.Empty;
    }

    public virtual void SetIsLogined(bool isLogined)
    {
        throw new Exception("Not Implement PlatformInterface.SetIsLogined");
    }

    public virtual string GetUserName()
    {
        return string.Empty;
    }

    public virtual void SetToken(string sToken)
    {
    }

    /// <summary>
    /// InternalGetLoginJSON calls this, so a platform class has to override it before a login
    /// payload can be built.
    /// </summary>
    public virtual string GetToken()
    {
        throw new Exception("Not Implement PlatformInterface.GetToken");
    }

    public virtual void InitSDK()
    {

    }

    public virtual void Login()
    {
        throw new Exception("Not Implement PlatformInterface.Login");
    }

    public virtual void Logout()
    {
        throw new Exception("Not Implement PlatformInterface.Logout");
    }

    public virtual void SwitchAccount()
    {
        throw new Exception("Not Implement PlatformInterface.SwitchAccount");
    }

    public virtual void QuickReg()
    {
        throw new Exception("Not Implement PlatformInterface.QuickReg");
    }
    public virtual void BindAcc()
    {
    }

    public virtual bool IsLogined()
    {
        throw new Exception("Not Implement PlatformInterface.IsLogined");
    }

    /// <summary>
    /// json格式为一个完整的包名
    /// {
    ///    "platform":"serial_p", 渠道名
    ///    "callback":"",  回调
    ///    "code":"0001",订单号
    ///    "plat":"",  
    ///    "gold":2000, 商城道具ID
    ///    "gameserver": "0", 自己的服务器ID
    ///    "cash":500, 扣点卡活ＲＭＢ
    ///    "level":3,充值玩家等级
    ///    "sign":"<signature>", 签字，md5运算出来的东西
    /// }    
    /// </summary>
    public virtual void PayJSON(JSONObject obj)
    {
        throw new Exception("Not Implement PlatformInterface.PayJSON");
    }

    /// <summary>
    /// Each string entry point parses the text and hands the result to the JSON overload that
    /// subclasses override.
    /// </summary>
    public void Pay(string sJsonStr)
    {
        PayJSON(JSONObject.Parse(sJsonStr));
    }

    public virtual void OnPayOK()
    {
    }

    public virtual void GotoPlatformCenter()
    {
        throw new Exception("Not Implement PlatformInterface.GotoPlatformCenter");
    }

    public virtual void SetOauthData(string oauthdata)
    {

    }

    /// <summary>
    /// 进入游戏后上报，给sdk记录角色信息
    /// ｛ "uid" : "<uid>", 平台返回的玩家唯一code
    ///   "roleid": "10000", 你们自己的玩家ID
    ///   "rolename": "<rolename>", 玩家昵称
    ///   "rolelevel": "1", 角色的等级
    ///   "serverId": "1", 玩家选的平台的服务器ID， 1 表示1服
    ///   "servername" : "1服", 玩家选的平台的服务器名字  1服    ｝
    ///
    /// </summary>
    /// <param name="obj"></param>
    public virtual void NotifyAfterEnterGameJSON(JSONObject obj)
    {
    }

    /// <summary>
    /// 创建角色后上报，给sdk记录角色信息
    /// ｛ "uid" : "<uid>", 平台返回的玩家唯一code
    ///   "roleid": "10000", 你们自己的玩家ID
    ///   "rolename": "<rolename>", 玩家昵称
    ///   "serverId": "1", 玩家选的平台的服务器ID， 1 表示1服
    ///   "server" : "1服", 玩家选的平台的服务器名字  1服    ｝
    /// </summary>
    /// <param name="obj"></param>
    public virtual void NotifyAfterCreateRoleJSON(JSONObject obj)
    {
    }

    /// <summary>
    /// 角色信息改变后上报，给sdk记录角色信息
    /// ｛ "uid" : "<uid>", 平台返回的玩家唯一code
    ///   "roleid": "10000", 你们自己的玩家ID
    ///   "rolename": "<rolename>", 玩家昵称
    ///   "rolelevel": "1", 角色的等级
    ///   "serverId": "1", 玩家选的平台的服务器ID， 1 表示1服
    ///   "servername" : "1服", 玩家选的平台的服务器名字  1服
    ///   "vipLv" : "0"    角色的vip等级      
    /// ｝
    /// </summary>
    /// <param name="obj"></param>
    public virtual void NotifyAfterRoleInfoChangeJSON(JSONObject obj)
    {
    }

    /// <summary>
    /// 当平台退出，断开网络链接的时候上报， 给sdk记录角色信息
    /// ｛ "uid" : "<uid>" 平台返回的玩家唯一code
    /// ｝
    /// </summary>
    /// <param name="obj"></param>
    public virtual void NotifyOnDisconnectJSON(JSONObject obj)
    {
    }

    /// <summary>
    /// 当平台SDK走完登陆接口的时候上报， 给sdk记录角色信息
    /// ｛ "uid" : "<uid>" 平台返回的玩家唯一code
    ///   "token": "<token>" 平台返回的token
    /// ｝
    /// </summary>
    /// <param name="obj"></param>
    public virtual void NotifySDKLoginFinishJSON(JSONObject obj)
    {
    }

    public virtual void NotifySelectServerJSON(JSONObject obj)
    {
    }

    public void NotifyAfterRoleInfoChange(string sJsonStr)
    {
        NotifyAfterRoleInfoChangeJSON(JSONObject.Parse(sJsonStr));
    }

    public void NotifyAfterEnterGame(string sJsonStr)
    {
        NotifyAfterEnterGameJSON(JSONObject.Parse(sJsonStr));
    }

    public void NotifyAfterCreateRole(string sJsonStr)
    {
        NotifyAfterCreateRoleJSON(JSONObject.Parse(sJsonStr));
    }

    public void NotifyOnDisconnect(string sJsonStr)
    {
        NotifyOnDisconnectJSON(JSONObject.Parse(sJsonStr));
    }

    public void NotifySDKLoginFinish(string sJsonStr)
    {
        NotifySDKLoginFinishJSON(JSONObject.Parse(sJsonStr));
    }

    public void NotifySelectServer(string sJsonStr)
    {
        NotifySelectServerJSON(JSONObject.Parse(sJsonStr));
    }

    public virtual void Exit()
    {

    }
    public void SetInited(bool bInited)
    {
        m_Inited = bInited;
    }
    public bool IsInited()
    {
        return m_Inited;
    }

    /// <summary>
    /// Runs InitSDK at most once per instance. The flag is set only after InitSDK returns, so if
    /// InitSDK throws, a later call retries. A kept singleton does not run InitSDK again.
    /// </summary>
    public void PlatformInitSDK()
    {
        if (IsInited())
        {
            return;
        }
        InitSDK();
        this.SetInited(true);
    }

    public virtual void ShowFloatMenu()
    {
    }

    public virtual void HideFloatMenu()
    {
    }

    /// <summary>
    /// Reads the static field Config.APP_VERSION by reflection on every call; throws if the type or
    /// field is missing.
    /// </summary>
    public string GetVerStr()
    {
        Type configType = Types.GetType("Config", "Assembly-CSharp");
        FieldInfo infoVerStrValue = null;
        infoVerStrValue = configType.GetField("APP_VERSION", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

        return (string)infoVerStrValue.GetValue(null);
    }

    /// <summary>
    /// Lower-cases os, platform and game_name, so OS Test becomes "test". pack_name comes from the
    /// AppInfo object's m_PackageName, not from the static set at init. GetPackageName and the
    /// ywcode lookup each create their own AppInfo.
    /// </summary>
    public virtual JSONObject InternalGetLoginJSON()
    {
        JSONObject login_json = new JSONObject();
        login_json["os"] = GetOS().ToLower();
        login_json["platform"] = GetPlatformName().ToLower();
        login_json["user_id"] = GetUserId();
        login_json["user_name"] = GetUserName();
        login_json["token"] = GetToken();
        login_json["game_name"] = GetGameName().ToLower();
        login_json["pack_name"] = GetPackageName();
        login_json["device_model"] = DeviceInfo.GetDeviceModel();
        login_json["sys_ver"] = DeviceInfo.GetSystemVersion();
        login_json["memory"] = DeviceInfo.GetValidateMemory();
        login_json["MAC"] = DeviceInfo.GetMAC();
        login_json["ver"] = GetVerStr();
        AppInfo info = GetAppInfo();
        login_json["ywcode"] = info.m_ChannelCode;
        login_json["android_id"] = DeviceInfo.GetAndroidID();
        login_json["imei"] = DeviceInfo.GetImei();
        login_json["adid"] = GetAdId();
        login_json["uuid"] = SystemInfo.deviceUniqueIdentifier;
        // 每次登陆的时候，带上一些必要的配置参数
        login_json["args"] = m_LoginArgs;
        return login_json;
    }

    public void SetLoginArgs(string sJson)
    {
        SetLoginArgsJSON(JSONObject.Parse(sJson));
    }

    public virtual void SetLoginArgsJSON(JSONObject obj)
    {
        // Replaces the whole args object with no merge; the next login payload sends it as is.
        m_LoginArgs = obj;
    }

    public virtual void CommitAllOrder()
    {

    }

    public virtual string GetAdId()
    {
        // Base value sent as adid when a platform class does not override this.
        return "unknown";
    }

    /// <summary>
    /// Unlike the other string entry points, exceptions from parsing or from the override are
    /// logged here instead of thrown.
    /// </summary>
    public void APMSubmit(string sJson)
    {
        try
        {
            APMSubmitJSON(JSONObject.Parse(sJson));
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public virtual void APMSubmitJSON(JSONObject obj)
    {

    }

    public virtual string GetDeviceInfo()
    {
        return "{}";
    }
}
