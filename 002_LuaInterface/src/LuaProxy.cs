/*
 * Wraps one LuaState in a singleton, LuaProxy, which is created on first use; its constructor
 * loads the game assemblies and the base Lua libraries. Global Lua functions are looked up by name
 * and cached in m_GlobalFunc for the Call helpers. Lua references to release are queued under a
 * lock through LuaDisposer.AddDispose, and LuaDisposer.Update drains that queue every frame. Reset
 * does not tear down at once. It arms a LuaProxyReset object that waits 30 rendered frames and
 * then calls RealReset. RealReset releases everything and then either reloads the Main level or
 * builds a fresh proxy and calls the Lua function OnLuaReset.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using LuaInterface;
using ICSharpCode.SharpZipLib.Zip;
using Boomlagoon.JSON;
using LuaInterface.uLua;

/// <summary>
/// Persistent timer for a deferred reset; m_ResetFrame stays at -1 until Reset arms it with a
/// target frame.
/// </summary>
public class LuaProxyReset:MonoBehaviour
{
    public LuaProxy m_Instance = null;
    public int m_ResetFrame = -1;
    public string m_Reason = "quicklogin";
    public string m_Args = string.Empty;
    public void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void Update()
    {
        if (m_ResetFrame > 0)
        {
            // Once the target frame is reached, the object destroys itself so the reset fires only
            // once, and then it tears down the proxy it was given.
            if (Time.renderedFrameCount >= m_ResetFrame)
            {
                GameObject.Destroy(gameObject);
                if (m_Instance != null)
                {
                    m_Instance.RealReset(m_Reason, m_Args);
                }
            }
        }
    }
    
}


/// <summary>
/// Pairs a Lua state pointer with a registry reference so DisposeAll can skip references that
/// belong to another state.
/// </summary>
public class LuaRef
{
    public IntPtr L;
    public int reference;
    public LuaRef(IntPtr L, int reference)
    {
        this.L = L;
        this.reference = reference;
    }
}

/// <summary>
/// Static entry points to the reference queue that do nothing when no LuaProxy exists. The
/// component that PreStart attaches drains the queue every frame.
/// </summary>
public class LuaDisposer:MonoBehaviour
{
    static public bool IsDisposedAll()
    {
        if (LuaProxy.HasInstance() == false)
        {
            return true;
        }
        LuaProxy instance = LuaProxy.GetInstance();
        return instance.IsDisposedAll();
    }
    static public void DisposeAll()
    {
        if (LuaProxy.HasInstance() == false)
        {
            return;
        }
        LuaProxy instance = LuaProxy.GetInstance();
        instance.DisposeAll();
    }
    static public void AddDispose(IntPtr L, int reference)
    {
        if (LuaProxy.HasInstance() == false)
        {
            return;
        }
        LuaProxy instance = LuaProxy.GetInstance();
        instance.AddDispose(L, reference);
    }


    public void Update()
    {
        DisposeAll();
    }
};

public class LuaProxy
{
    /// <summary>
    /// Static and shared by all callers; Release sets it to null, after which GetInstance builds a
    /// new proxy with a new LuaState.
    /// </summary>
    static LuaProxy m_Instance;
    LuaState m_L;
    /// <summary>
    /// Name-to-function cache used by every Call helper. A lookup that finds nothing is stored as
    /// null and retried on the next call, so a function defined later is still found.
    /// </summary>
    public Dictionary<string, LuaFunction> m_GlobalFunc = new Dictionary<string, LuaFunction>();

    /// <summary>
    /// References waiting for release. Every access is wrapped in lock (m_RefList), so enqueueing
    /// and draining can happen on different threads.
    /// </summary>
    public Queue<LuaRef> m_RefList = new Queue<LuaRef>();

    private LuaProxy()
    {       
        UnityEngine.Debug.Log("LuaProxy Init");
        // The instance is published before PreStart. Calls made while the libraries load,
        // including LuaPatch's HasInstance and GetInstance, then reach this object instead of
        // constructing a second one.
        m_Instance = this;
        m_L = new LuaState();
        PreStart();
    }
    static public bool HasInstance()
    {
        if (m_Instance == null)
        {
            return false;
        }
        return true;
    }
    static public LuaProxy GetInstance()
    {
        // lazy load
        if (m_Instance == null)
        {
            m_Instance = new LuaProxy();
        }
        return m_Instance;
    }



    // dispose
    public bool IsDisposedAll()
    {
        lock (m_RefList)
        {
            if (m_RefList.Count < 1)
            {
                return true;
            }
            return false;
        }
    }
    public void AddDispose(IntPtr L, int reference)
    {
        // References from any other Lua state are dropped rather than queued.
        if (m_L.L != L)
        {
            return;
        }
        lock (m_RefList)
        {
            m_RefList.Enqueue(new LuaRef(L, reference));
        }
    }

    public void DisposeAll()
    {
        IntPtr L = m_L.L;
        int iCount = 0; 
        lock (m_RefList)
        {
            // The count is captured first, so references queued while the loop runs wait for the
            // next call. Each Dequeue takes the lock on its own.
            iCount = m_RefList.Count;
        }
        for (int i = 0; i < iCount; ++i)
        {
            LuaRef info = null;

            lock (m_RefList)
            {
                info = m_RefList.Dequeue();
            }

            if (info.L != L)
            {
                UnityEngine.Debug.LogError("info.L != L " + info.reference);
                continue;
            }

            // A failing unref is logged and the loop continues with the remaining references.
            try
            {
                LuaDLL.lua_unref(L, info.reference);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }



    // lua
    public void GC()
    {
        LuaDLL.lua_gc(m_L.L, LuaGCOptions.LUA_GCCOLLECT, 0);
    }
    public int LuaCount()
    {
        return LuaDLL.lua_gc(m_L.L, LuaGCOptions.LUA_GCCOUNT, 0);
    }
    public void DoString(string sCode, string sChunkName = "chunk")
    {
        if (m_L == null)
        {
            return;
        }

        // Returned Lua objects are disposed immediately because no caller receives them; plain
        // values are ignored.
        object[] ret = m_L.DoString(sCode, sChunkName, null);

        if (ret != null)
        {
            for (int i = 0; i < ret.Length; ++i)
            {
                object o = ret[i];

                LuaBase objs = o as LuaBase;
                if (objs == null)
                {
                    continue;
                }

                objs.Dispose();
            }

        }
        
    }
    /// <summary>
    /// The only call variant that hands Lua return values back; it returns null when the state is
    /// gone or the function is not found.
    /// </summary>
    public object[] CallFunctionNoGCWithReturn(string sFuncName, object[] args)
    {
        if (m_L == null)
        {
            return null;
        }

       
        LuaFunction func = null;
        if (m_GlobalFunc.ContainsKey(sFuncName) == true)
        {
            func = m_GlobalFunc[sFuncName];
        }
       
        if (func == null)
        {
            func = m_L.GetFunction(sFuncName);
            m_GlobalFunc[sFuncName] = func;
        }
        if (func == null)
        {
            return null;
        }

        object[] ret = func.CallNoGC(args);
        return ret;
    }

    public void CallFunction(string sFuncName, params object[] args)
    {
       CallFunctionNoGC(sFuncName,args);        
    }
    public void CallFunctionNoGC(string sFuncName,object[] args)
    {
        if (m_L == null)
        {
            return;
        }

        LuaFunction func = null;
        if (m_GlobalFunc.ContainsKey(sFuncName) == true)
        {
            func = m_GlobalFunc[sFuncName];
        }
        

        if (func == null)
        {
            func = m_L.GetFunction(sFuncName);
            m_GlobalFunc[sFuncName] = func;
        }
        if (func == null)
        {
            return;
        }

        func.CallNoGC_noret(args);        
        
    }

    /// <summary>
    /// CallFunction0 to CallFunction4 repeat the same lookup and caching and differ only in
    /// argument count and the matching CallN_noret. A name that is not found is ignored without any
    /// error.
    /// </summary>
    public void CallFunction0(string sFuncName)
    {
        if (m_L == null)
        {
            return;
        }

        LuaFunction func = null;
        if (m_GlobalFunc.ContainsKey(sFuncName) == true)
        {
            func = m_GlobalFunc[sFuncName];
        }       

        if (func == null)
        {
            func = m_L.GetFunction(sFuncName);
            m_GlobalFunc[sFuncName] = func;
        }
        if (func == null)
        {
            return;
        }

        func.Call0_noret();
        
    }
    public void CallFunction1(string sFuncName, object args1)
    {
        if (m_L == null)
        {
            return;
        }

        LuaFunction func = null;
        if (m_GlobalFunc.ContainsKey(sFuncName) == true)
        {
            func = m_GlobalFunc[sFuncName];
        }
        

        if (func == null)
        {
            func = m_L.GetFunction(sFuncName);
            m_GlobalFunc[sFuncName] = func;
        }
        if (func == null)
        {
            return;
        }

        func.Call1_noret(args1);
    }
    public void CallFunction2(string sFuncName, object args1, object args2)
    {
        if (m_L == null)
        {
            return;
        }

        LuaFunction func = null;
        if (m_GlobalFunc.ContainsKey(sFuncName) == true)
        {
            func = m_GlobalFunc[sFuncName];
        }
        

        if (func == null)
        {
            func = m_L.GetFunction(sFuncName);
            m_GlobalFunc[sFuncName] = func;
        }
        if (func == null)
        {
            return;
        }

        func.Call2_noret(args1,args2);       
    }
    public void CallFunction3(string sFuncName, object args1, object args2, object args3)
    {
        if (m_L == null)
        {
            return;
        }

        LuaFunction func = null;
        if (m_GlobalFunc.ContainsKey(sFuncName) == true)
        {
            func = m_GlobalFunc[sFuncName];
        }
        

        if (func == null)
        {
            func = m_L.GetFunction(sFuncName);
            m_GlobalFunc[sFuncName] = func;
        }
        if (func == null)
        {
            return;
        }

        func.Call3_noret(args1,args2,args3);
    }
    public void CallFunction4(string sFuncName, object args1, object args2, object args3,object args4)
    {
        if (m_L == null)
        {
            return;
        }

       LuaFunction func = null;
       if (m_GlobalFunc.ContainsKey(sFuncName) == true)
       {
            func = m_GlobalFunc[sFuncName];
        }
       

        if (func == null)
        {
            func = m_L.GetFunction(sFuncName);
            m_GlobalFunc[sFuncName] = func;
        }
        if (func == null)
        {
            return;
        }

        func.Call4_noret(args1, args2, args3,args4);
    }


    
    /// <summary>
    /// Copies the table at sFullPath into a ListDictionary, then disposes the LuaTable handle so
    /// its reference is not kept.
    /// </summary>
    public ListDictionary GetTableDict(string sFullPath)
    {
        LuaTable table = m_L.GetTable(sFullPath);
        ListDictionary list = m_L.GetTableDict(table);
        table.Dispose();
        return list;
     }

    /// <summary>
    /// Reuses an existing LuaScript component, so several scripts can be added to one GameObject;
    /// InitScript runs again on each call.
    /// </summary>
    public void BindScript(GameObject go, string sScriptFullname)
    {
        LuaScript script = go.GetComponent<LuaScript>();
        if (script == null)
        {
            script = go.AddComponent<LuaScript>();
        }

        script.AddScript(sScriptFullname);
        script.InitScript();
    }

    public void Require(string sModule)
    {
        CallFunction1("require", sModule);
    }

	public void PreStart()
	{
		// Finds or creates the persistent LuaDisposer object, so the reference queue keeps
		// draining across scene loads.
		GameObject luaDisposer = GameObject.Find ("LuaDisposer");
		if (luaDisposer == null) {
			luaDisposer = new GameObject ("LuaDisposer");
			GameObject.DontDestroyOnLoad (luaDisposer);
		}
		if (luaDisposer.GetComponent<LuaDisposer> () == null) {
			luaDisposer.AddComponent<LuaDisposer> ();
		}
        string[] mono = new string[]
        {
            "luanet.load_assembly('Assembly-CSharp-firstpass')",
            "luanet.load_assembly('Assembly-UnityScript-firstpass')",
            "luanet.load_assembly('Assembly-UnityScript')",
            "luanet.load_assembly('Assembly-CSharp')",            
        };
        // Each assembly load is tried separately, and a failure only logs a warning, so startup
        // continues.
        foreach (string s in mono)
        {
            try
            {
                DoString(s, "InitMonoScript");
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.ToString());
            }
        }
		
		Require ("libs.importengineobj");
		Require ("libs.only");

        // Relies on the libs.only module required above. Element 1 of the returned values is cast
        // to bool, which throws if the function is missing or returns fewer than two values.
        Config.m_IsLowMemoryDevice = (bool)CallFunctionNoGCWithReturn("libs.only.IsLowMemoryDevice", new object[0])[1];
        Config.m_IsLowEffectDevice = (bool)CallFunctionNoGCWithReturn("libs.only.IsLowEffectDevice", new object[0])[1];
        Debug.Log("LowMemoryDevice:" + Config.m_IsLowMemoryDevice + " Memory:" + DeviceInfo.GetValidateMemory());
    }

    /// <summary>
    /// Tears down in order: loaders and callbacks first, then cached functions and queued
    /// references while the state is still open, then translator maps, then the LuaState itself,
    /// and finally the script index cache.
    /// </summary>
    public void Release()
    {
        ResourceLoader.StopAllAsyncLoad();
        ResourceLoader.StopRuntimeDownload();

        LuaCallbackHelper lch = LuaCallbackHelper.GetInstance();
        lch.ClearAllEasyTouchHandler();
        lch.ClearAllListener();             
        lch.ClearAllDelegate();
        lch.ClearObjList();
		LongPress.ClearObjList();


        // clear function 
        foreach (KeyValuePair<string, LuaFunction> kv in m_GlobalFunc)
        {
            LuaFunction func = kv.Value;
            if (func != null)
            {
                func.Dispose();               
            }
        }
        m_GlobalFunc.Clear();
       
        // This must run before m_Instance is cleared, because LuaDisposer.DisposeAll does nothing
        // once HasInstance is false.
        LuaDisposer.DisposeAll(); // force


        GetTranslator().objects.Clear();
        GetTranslator().objectsBackMap.Clear();
        // From here on, GetInstance constructs a new proxy rather than returning this one.
        m_Instance = null;


        GameObject d = GameObject.Find("LuaDisposer");
        if (d != null)
        {
            GameObject.DestroyImmediate(d);
        }

        ResourceLoader.CleanupAssetBundle();
        ResourceManager.CleanUp();

        // Disposed and closed only after the translator maps are cleared, because GetTranslator
        // needs the live state pointer.
        if (m_L != null)
        {
            m_L.Dispose();
            m_L.Close();
            m_L = null;
        }

        LuaPatch.Reset();
    }
    /// <summary>
    /// Reached from LuaProxyReset.Update. For "scripterr" only the Main level is reloaded. For any
    /// other reason, GetInstance runs after Release has cleared the singleton, builds a fresh
    /// proxy, and calls OnLuaReset on it with the reason and arguments.
    /// </summary>
    public void RealReset(string sReason, string sArgs)
    {
    	Release ();

    	if (sReason == "scripterr") 
    	{
    		ResourceManager.DestroyCurrentSceneObjects ();
    		Application.LoadLevel ("Main");
    	}
        else
        { 
		    LuaProxy lp = GetInstance();
		    lp.CallFunction2("OnLuaReset", sReason, sArgs);
	    }
    }
    /// <summary>
    /// Defers the teardown by 30 rendered frames: if called at frame 100, RealReset runs on the
    /// first Update at frame 130 or later. A second call before then reuses the same object and
    /// overwrites the reason, arguments and target frame.
    /// </summary>
    public void Reset(string sReason,string sArgs)
    {
        GameObject obj = GameObject.Find("LuaProxyReset");
        if (obj == null)
        {
            obj = new GameObject("LuaProxyReset");
        }
        LuaProxyReset reset = obj.GetComponent<LuaProxyReset>();
        if (reset == null)
        {
            reset = obj.AddComponent<LuaProxyReset>();
        }
        reset.m_Reason = sReason;
        reset.m_Args = sArgs;
        reset.m_ResetFrame = Time.renderedFrameCount + 30; // wait for a moment
        reset.m_Instance = m_Instance;
    
    }






    public IntPtr GetLuaStatePtr()
    {
        return m_L.L;
    }
    public ObjectTranslator GetTranslator()
    {
        // Looks up the ObjectTranslator registered for this state's pointer.
        return ObjectTranslator.FromState(GetLuaStatePtr());
    }

}
