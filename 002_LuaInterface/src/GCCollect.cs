/*
 * Runs Lua and .NET garbage collection. When a LuaProxy instance exists, its Lua state is
 * collected first. A full pass also prunes the callback helper, the long-press registry and the
 * translator's destroyed objects before collecting. With m_GCFinalizers set, it runs finalizers
 * and collects again. DebugInfo logs memory and registry counts.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using UnityEngine;

public class GCCollect: MonoBehaviour
{
    public static void GC(bool bFullGC)
    {
        LuaProxy lp = null;
        if ( LuaProxy.HasInstance() ) { 
            lp = LuaProxy.GetInstance();
            if ( lp != null ) {
                lp.GC();
            }
        }
        if (bFullGC)
        {

            // Pruning runs before System.GC.Collect, so references dropped here are already gone
            // when collection runs.
            LuaCallbackHelper.GetInstance().CheckCallbackValidate();
            LongPress.CheckValidate();

            if ( lp != null ) {
                lp.GetTranslator().clearDestroyedObject();
            }

            System.GC.Collect();
            if (m_GCFinalizers)
            {
                // Objects released by finalizers are only reclaimed by this second collection.
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
            }
        }
        else
        {
            System.GC.Collect();
        }
    }

    public static bool m_GCFinalizers = false;
    public float m_LastMemoryWarning = -1.0f;

    public static void DebugInfo() {
        StringBuilder sb = new StringBuilder();
        LuaProxy lp = null;
        // Passing false reads the total without forcing a collection first.
        sb.AppendFormat("TolMem:{0}\n", System.GC.GetTotalMemory(false));
        if (LuaProxy.HasInstance()) { 
            lp = LuaProxy.GetInstance();
            if ( lp != null ) {
                sb.AppendFormat("objects:{0} objectsBackMap:{1} mem:{2} ", lp.GetTranslator().objects.Count, lp.GetTranslator().objectsBackMap.Count, lp.LuaCount() );
            }
        }

        sb.AppendFormat("lua callback helper:{0} long press:{1} {2}, {3} {4}",
            LuaCallbackHelper.GetInstance().GetDebugInfo(), LongPress.m_ID2Obj.Count,
            ResourceLoader.GetDebugInfo(), ResourceManager.m_ResRef.Count, ResourceManager.m_ResCnt.Count );

        UnityEngine.Debug.Log(sb.ToString());
    }
}
