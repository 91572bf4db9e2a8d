/*
 * Loads the Lua modules named in m_ScriptList, records which of their table entries match Unity
 * message names, and routes those messages back into Lua. Awake sets m_Awaked and runs InitScript,
 * which requires each module, caches its message-to-function map in m_LuaFunc, calls the module's
 * Awake once and adds a Lua<Message> BaseMessage component for each other message, registering
 * this script with it. Those components call the ThisCallFunction methods here, which look up the
 * cached full name and invoke it through the LuaProxy singleton. OnDestroy runs Release, which
 * calls each module's OnDestroy and detaches from all BaseMessage components.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using UnityEngine;
using LuaInterface;

/// <summary>
/// Orders LuaScript components by their Unity instance ID.
/// </summary>
public class LuaScriptComparer : IComparer<LuaScript>
{
    public int Compare(LuaScript x, LuaScript y)
    {
        return new CaseInsensitiveComparer().Compare(x.GetInstanceID(), y.GetInstanceID());
    }
}

public class LuaScript : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances and filled once by InitMessageList; only keys mapped to true count
    /// as messages, so any other entry in a module's table is ignored.
    /// </summary>
    private static Dictionary<string, bool> m_MessageList;
    /// <summary>
    /// Per module name, a map from message name to the full Lua function name, e.g. module Player
    /// with Update gives ["Player"]["Update"] = "Player.Update". A module with an entry here is not
    /// required again.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> m_LuaFunc = new Dictionary<string, Dictionary<string, string>>();
    /// <summary>
    /// Module names in load and call order; names added after Awake are loaded only when InitScript
    /// runs again.
    /// </summary>
    public List<string> m_ScriptList = new List<string>();
    /// <summary>
    /// Set in Awake; InitScript returns at once before that, so modules listed earlier are loaded
    /// at Awake.
    /// </summary>
    private bool m_Awaked = false;

    /// <summary>
    /// Builds the shared message-name set on first use; later calls return immediately.
    /// </summary>
    public static void InitMessageList()
    {
        if (m_MessageList != null)
        {
            return;
        }

        m_MessageList = new Dictionary<string, bool>();
        m_MessageList["Awake"] = true;
        m_MessageList["Update"] = true;
        m_MessageList["Start"] = true;
        m_MessageList["FixedUpdate"] = true;
        m_MessageList["LateUpdate"] = true;
        m_MessageList["OnAnimatorIK"] = true;
        m_MessageList["OnAnimatorMove"] = true;
        m_MessageList["OnApplicationFocus"] = true;
        m_MessageList["OnApplicationPause"] = true;
        m_MessageList["OnApplicationQuit"] = true;
        m_MessageList["OnAudioFilterRead"] = true;
        m_MessageList["OnBecameInvisible"] = true;
        m_MessageList["OnBecameVisible"] = true;        
        m_MessageList["OnCollisionEnter"] = true;
        m_MessageList["OnCollisionEnter2D"] = true;
        m_MessageList["OnCollisionExit"] = true;
        m_MessageList["OnCollisionExit2D"] = true;
        m_MessageList["OnCollisionStay"] = true;
        m_MessageList["OnCollisionStay2D"] = true;
        m_MessageList["OnConnectedToServer"] = true;
        m_MessageList["OnControllerColliderHit"] = true;
        m_MessageList["OnDestroy"] = true;        
        m_MessageList["OnDisable"] = true;
        m_MessageList["OnDisconnectedFromServer"] = true;
        m_MessageList["OnDrawGizmos"] = true;
        m_MessageList["OnDrawGizmosSelected"] = true;
        m_MessageList["OnEnable"] = true;
        m_MessageList["OnFailedToConnect"] = true;
        m_MessageList["OnFailedToConnectToMasterServer"] = true;
        m_MessageList["OnGUI"] = true;
        m_MessageList["OnJointBreak"] = true;
        m_MessageList["OnLevelWasLoaded"] = true;
        m_MessageList["OnMasterServerEvent"] = true;
        m_MessageList["OnMouseDown"] = true;
        m_MessageList["OnMouseDrag"] = true;
        m_MessageList["OnMouseEnter"] = true;
        m_MessageList["OnMouseExit"] = true;
        m_MessageList["OnMouseOver"] = true;
        m_MessageList["OnMouseUp"] = true;
        m_MessageList["OnMouseUpAsButton"] = true;
        m_MessageList["OnNetworkInstantiate"] = true;
        m_MessageList["OnParticleCollision"] = true;
        m_MessageList["OnPlayerConnected"] = true;
        m_MessageList["OnPlayerDisconnected"] = true;
        m_MessageList["OnMasterServerEvent"] = true;
        m_MessageList["OnPostRender"] = true;
        m_MessageList["OnSerializeNetworkView"] = true;
        m_MessageList["OnServerInitialized"] = true;
        m_MessageList["OnTriggerEnter"] = true;
        m_MessageList["OnTriggerEnter2D"] = true;
        m_MessageList["OnTriggerExit"] = true;
        m_MessageList["OnTriggerExit2D"] = true;
        m_MessageList["OnTriggerStay"] = true;
        m_MessageList["OnTriggerStay2D"] = true;        
        m_MessageList["OnWillRenderObject"] = true;
        m_MessageList["Reset"] = true;
    }

    /// <summary>
    /// Can run again after modules are added: cached modules skip the require and their Lua Awake
    /// but still get any missing components, while new modules go through every step.
    /// </summary>
    public void InitScript()
    {
        if( m_Awaked == false )
        {
            return;
        }

        InitMessageList();

        // With no modules or no LuaProxy instance nothing is loaded or cached, so a later call
        // starts over.
        if (m_ScriptList.Count < 1)
        {
            return;
        }

        if (LuaProxy.HasInstance() == false)
        {
            return;
        }        

        LuaProxy luaProxy = LuaProxy.GetInstance();
        
        Dictionary<string, string> messageList = null;
        BaseMessage baseMessage = null;
        string typeName = string.Empty;

        for( int iI = 0; iI < m_ScriptList.Count; ++iI )
        {
            string sScript = m_ScriptList[iI];            
            
            bool bParse = true;

            // Cached modules reuse their map; bParse stays false, which also keeps their Lua Awake
            // from running a second time.
            if( m_LuaFunc.ContainsKey( sScript ) == true )
            {
                bParse = false;
                messageList = m_LuaFunc[ sScript ];                            
            }

            if( bParse == true )
            {
                // Loads the module, then reads its table as key/value pairs; a null table skips
                // the module without caching it, so it is required again on the next call.
                luaProxy.Require(sScript);
                ListDictionary dict = luaProxy.GetTableDict(sScript);

                if (dict == null)
                {                
                    continue;
                }

                messageList = new Dictionary<string, string>();

                // Only the keys are kept, so each LuaBase value is disposed right after it is
                // read.
                foreach (object key in dict.Keys)
                {
                    string k = key as string;
                    LuaBase luaBase = dict[key] as LuaBase;
                    if (luaBase != null)
                    {
                        luaBase.Dispose();
                    }

                    {
                        // Keeps only string keys that name a known message; helpers and other
                        // fields are dropped. Example: keys Awake, Update and Move in module Enemy
                        // give Awake to Enemy.Awake and Update to Enemy.Update.
                        if (k == null || m_MessageList.ContainsKey(k) == false || m_MessageList[k] == false)
                        {                            
                            continue;
                        }

                        messageList[k] = string.Format("{0}.{1}", sScript, k);
                    }
                }

                m_LuaFunc[sScript] = messageList;
            }

            // Message names map to component type names by prefix, e.g. Update gives LuaUpdate,
            // which must exist as a BaseMessage subclass.
            foreach (string key in messageList.Keys)
            {                
                typeName = "Lua" + key;

                // Awake is called directly with this LuaScript as its argument, not through a
                // component, and only when the module was parsed in this call.
                if (key == "Awake")
                {
                    if( bParse == true )
                    {
                        try
                        {
                            luaProxy.CallFunction1(messageList[key], this);
                        }
                        catch( System.Exception e )
                        {
                            // Unlike the dispatch methods, an Awake failure is logged and
                            // rethrown, so the remaining messages and modules in this call are not
                            // processed.
                            UnityEngine.Debug.LogError( string.Format( "LuaScript Init Error {0}.{1}\n{2}", sScript, key, e.ToString() ) );                         
                            throw;                 
                        }
                    }
                }
                else
                {
                    if (key == "OnDestroy")
                    {
                        //destroy 只能用 release 方式，不同用 BaseMessage 方式，因为 BaseMessage.OnDestroy 会在所有OnDestroy执行前调用
                        continue;
                    }
                    else if( GetComponent(typeName) == true )
                    {
                        // A component of this type already on the GameObject is left as is, and
                        // AddScript is not called on it.
                        continue;
                    }

                    // Adds the component by type name and makes this script the first entry in its
                    // list.
                    baseMessage = gameObject.AddComponent(typeName) as BaseMessage;                    
                    baseMessage.AddScript(this);
                }
            }
        }
    }

    /// <summary>
    /// Params form of ThisCallFunctionNoGC; Release uses it to send OnDestroy.
    /// </summary>
    public void ThisCallFunction( string sFunc, params object[] args )
    {
        ThisCallFunctionNoGC( sFunc, args );
    }

    /// <summary>
    /// Calls sFunc in each loaded module that defines it, in m_ScriptList order. Modules without a
    /// cached map or without that message are skipped; an exception is logged as module.function
    /// and the other modules still run. Without a LuaProxy nothing is called.
    /// </summary>
    public void ThisCallFunctionNoGC(string sFunc, object[] args)
    {
        if (LuaProxy.HasInstance() == false)
        {
            return;
        }

        LuaProxy luaProxy = LuaProxy.GetInstance();
        Dictionary<string, string> messageList = null;

        for (int iI = 0; iI < m_ScriptList.Count; ++iI)
        {
            string sScript = m_ScriptList[iI];

            if (m_LuaFunc.ContainsKey(sScript) == false)
            {
                continue;
            }

            messageList = m_LuaFunc[sScript];

            if (messageList.ContainsKey(sFunc) == false)
            {
                continue;
            }

            try
            {
                string sFull = messageList[sFunc];

                luaProxy.CallFunctionNoGC( sFull, args);
            }
            catch( System.Exception e )
            {
                UnityEngine.Debug.LogError( string.Format( "{0}.{1}\n{2}", sScript, sFunc, e.ToString() ) );
            }
        }
    }

    /// <summary>
    /// Same lookup and error handling as ThisCallFunctionNoGC, with no arguments passed to Lua.
    /// </summary>
    public void ThisCallFunction0(string sFunc)
    {
        if (LuaProxy.HasInstance() == false)
        {
            return;
        }

        LuaProxy luaProxy = LuaProxy.GetInstance();
        Dictionary<string, string> messageList = null;

        for (int iI = 0; iI < m_ScriptList.Count; ++iI)
        {
            string sScript = m_ScriptList[iI];

            if (m_LuaFunc.ContainsKey(sScript) == false)
            {
                continue;
            }

            messageList = m_LuaFunc[sScript];

            if (messageList.ContainsKey(sFunc) == false)
            {
                continue;
            }

            try
            {
                string sFull = messageList[sFunc];                

                luaProxy.CallFunction0(sFull);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError(string.Format("{0}.{1}\n{2}", sScript, sFunc, e.ToString()));
            }
        }
    }

    /// <summary>
    /// One-argument form, used by components such as LuaUpdate to pass themselves; it rechecks the
    /// proxy before each call and ends the whole loop once the proxy is gone.
    /// </summary>
    public void ThisCallFunction1(string sFunc, object args1)
    {
        if (LuaProxy.HasInstance() == false)
        {
            return;
        }

        LuaProxy luaProxy = LuaProxy.GetInstance();
        Dictionary<string, string> messageList = null;

        for (int iI = 0; iI < m_ScriptList.Count; ++iI)
        {
            string sScript = m_ScriptList[iI];

            if (m_LuaFunc.ContainsKey(sScript) == false)
            {
                continue;
            }

            messageList = m_LuaFunc[sScript];

            if (messageList.ContainsKey(sFunc) == false)
            {
                continue;
            }

            if (LuaProxy.HasInstance() == false)
            {
                return;
            }

            try
            {
                string sFull = messageList[sFunc];

                luaProxy.CallFunction1(sFull, args1);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError(string.Format("{0}.{1}\n{2}", sScript, sFunc, e.ToString()));
            }
        }
    }

    /// <summary>
    /// Two-argument form with the same proxy recheck and per-module error logging as
    /// ThisCallFunction1.
    /// </summary>
    public void ThisCallFunction2(string sFunc, object args1, object args2)
    {
        if (LuaProxy.HasInstance() == false)
        {
            return;
        }

        LuaProxy luaProxy = LuaProxy.GetInstance();
        Dictionary<string, string> messageList = null;

        for (int iI = 0; iI < m_ScriptList.Count; ++iI)
        {
            string sScript = m_ScriptList[iI];

            if (m_LuaFunc.ContainsKey(sScript) == false)
            {
                continue;
            }

            messageList = m_LuaFunc[sScript];

            if (messageList.ContainsKey(sFunc) == false)
            {
                continue;
            }

            if (LuaProxy.HasInstance() == false)
            {
                return;
            }

            try
            {
                string sFull = messageList[sFunc];

                luaProxy.CallFunction2(sFull, args1, args2);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError(string.Format("{0}.{1}\n{2}", sScript, sFunc, e.ToString()));
            }
        }
    }

    /// <summary>
    /// Three-argument form with the same proxy recheck and per-module error logging as
    /// ThisCallFunction1.
    /// </summary>
    public void ThisCallFunction3(string sFunc, object args1, object args2, object args3)
    {
        if (LuaProxy.HasInstance() == false)
        {
            return;
        }

        LuaProxy luaProxy = LuaProxy.GetInstance();
        Dictionary<string, string> messageList = null;

        for (int iI = 0; iI < m_ScriptList.Count; ++iI)
        {
            string sScript = m_ScriptList[iI];

            if (m_LuaFunc.ContainsKey(sScript) == false)
            {
                continue;
            }

            messageList = m_LuaFunc[sScript];

            if (messageList.ContainsKey(sFunc) == false)
            {
                continue;
            }

            if (LuaProxy.HasInstance() == false)
            {
                return;
            }

            try
            {
                string sFull = messageList[sFunc];

                luaProxy.CallFunction3(sFull, args1, args2, args3);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError(string.Format("{0}.{1}\n{2}", sScript, sFunc, e.ToString()));
            }
        }
    }

    /// <summary>
    /// Four-argument form with the same proxy recheck and per-module error logging as
    /// ThisCallFunction1.
    /// </summary>
    public void ThisCallFunction4(string sFunc, object args1, object args2, object args3, object args4)
    {
        if (LuaProxy.HasInstance() == false)
        {
            return;
        }

        LuaProxy luaProxy = LuaProxy.GetInstance();
        Dictionary<string, string> messageList = null;

        for (int iI = 0; iI < m_ScriptList.Count; ++iI)
        {
            string sScript = m_ScriptList[iI];

            if (m_LuaFunc.ContainsKey(sScript) == false)
            {
                continue;
            }

            messageList = m_LuaFunc[sScript];

            if (messageList.ContainsKey(sFunc) == false)
            {
                continue;
            }

            if (LuaProxy.HasInstance() == false)
            {
                return;
            }

            try
            {                
                string sFull = messageList[sFunc];

                luaProxy.CallFunction4(sFull, args1, args2, args3, args4);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError(string.Format("{0}.{1}\n{2}", sScript, sFunc, e.ToString()));
            }
        }
    }

    /// <summary>
    /// Appends without a duplicate check; the module is loaded only when InitScript next runs after
    /// Awake.
    /// </summary>
    public void AddScript( string sScriptName )
    {       
        m_ScriptList.Add( sScriptName );
    }

    /// <summary>
    /// Rebuilds the list without any occurrence of the name and drops its cached map, so dispatch
    /// skips that module from now on; components added for it stay attached.
    /// </summary>
    public void RemoveScript( string sScriptName )
    {
        List<string> newScriptList = new List<string>();

        for (int iI = 0; iI < m_ScriptList.Count; ++iI)
        {
            string sName = m_ScriptList[iI];
            if( sName == sScriptName )
            {
                continue;
            }

            newScriptList.Add( sName );
        }

        m_ScriptList = newScriptList;

        if ( m_LuaFunc.ContainsKey( sScriptName ) == true )
        {
            m_LuaFunc.Remove( sScriptName );
        }
    }

    /// <summary>
    /// Runs each module's Lua OnDestroy while this script is still registered, then removes this
    /// script from every BaseMessage on the GameObject so they stop calling it.
    /// </summary>
    public void Release()
    {        
        ThisCallFunction("OnDestroy", this);

        BaseMessage[] baseMsgs = GetComponents<BaseMessage>();
        foreach (BaseMessage msg in baseMsgs)
        {
            msg.RemoveScript(this);
        }
    }

    /// <summary>
    /// Unity destroy hook; this is the only path by which Lua OnDestroy reaches the modules, since
    /// InitScript adds no component for it.
    /// </summary>
    public void OnDestroy()
    {            
        Release();
    }

    /// <summary>
    /// The flag has to be set before InitScript, which returns early without it.
    /// </summary>
    public void Awake()
    {        
        m_Awaked = true;

        this.InitScript();
    }
}
