/*
 * Connects Unity input, navigation and camera state to the Lua "map" module. Each LateUpdate,
 * unless picking is off or the UI consumed input this frame, a click (or every frame with
 * m_ConstantPick) raycasts from the mouse: warriors are tried before map road, and the hit object
 * or point goes to Lua. It then polls the registered NavMeshAgents for arrival and, if the hero
 * moved, probes for a see-through map object before calling map.MapUpdate. SetHero starts a
 * self-rescheduling CheckHeroPos poll that reports hero movement every m_Rate seconds. Every Lua
 * call is skipped while no LuaProxy instance exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapMgrObj : MonoBehaviour
{
    /// <summary>
    /// World point of the last map-road hit; LateUpdate sets it just before PickPos sends it to
    /// Lua.
    /// </summary>
    private Vector3 m_Pos;
    /// <summary>
    /// Key of the agent CheckNav found finished; it is set immediately before EndNav reads it.
    /// </summary>
    private int m_EndNav;
    private GameObject m_HeroObj;
    /// <summary>
    /// Hero position last sent to Lua; CheckHeroPos compares against it so only changes are sent.
    /// </summary>
    private Vector3 m_HeroPos;
    private int m_SyncTime = 0;    
    /// <summary>
    /// Agents keyed by the caller's index; CheckNav walks all of them every frame.
    /// </summary>
    private Dictionary<int, UnityEngine.NavMeshAgent> m_Dict = new Dictionary<int, UnityEngine.NavMeshAgent>();
    public GameObject m_PickObj;    
    public GameObject m_TransObj;
    public Vector3 m_TransPos;
    /// <summary>
    /// Hero position at the last transparency probe, so the map-camera raycast reruns only after
    /// the hero moves.
    /// </summary>
    public Vector3 m_TransParentHeroPos;
    private int m_WarriorLayer;
    private int m_TransLayer;
    /// <summary>
    /// Seconds between hero position polls, passed to Invoke.
    /// </summary>
    private int m_Rate = 1;
    private int m_MapLayer = -1;
    public bool  m_CheckPick = true;
    public bool m_OpenMapTransparent = true;
    public bool m_ConstantPick = false;
    /// <summary>
    /// Static, so every instance shares the camera found by the most recent Awake.
    /// </summary>
    public static GameObject m_MapCameraObj = null;

    private void Awake()
    {        
        // Layers are resolved once; each raycast mask is built as 1 << layer.
        m_MapLayer = LayerMask.NameToLayer("MapRoad");
        m_WarriorLayer = LayerMask.NameToLayer("Warrior");
        m_TransLayer = LayerMask.NameToLayer("MapTransParent");
        m_MapCameraObj = GameObject.Find("MapCamera");
    }

    private void LateUpdate()
    {
        if(!m_CheckPick)
        {
            return;
        }
        // Returning here also skips CheckNav, the transparency probe and map.MapUpdate for this
        // frame.
        if (UICamera.mHasNotifyThisFrame == true)        
        {
            return;
        }
        if (m_ConstantPick || Input.GetMouseButtonDown(0))
        {            
            Vector3 point = Input.mousePosition;            
            if (null == Camera.main)
            {                
                return;
            }
            Ray ray = Camera.main.ScreenPointToRay(point);
            // Cleared first so that a miss on both layers leaves m_PickObj null.
            m_PickObj = null;
            RaycastHit hit;
            if(Physics.Raycast(ray, out hit, 10000, 1 << m_WarriorLayer))
            {
                m_PickObj = hit.transform.gameObject;
                if(m_PickObj)
                {
                    PickObj();
                }
            }
            // The road layer is tested only when no warrior was hit, so a unit in front of the
            // ground wins the click.
            if(!m_PickObj && Physics.Raycast(ray, out hit, 10000, 1 << m_MapLayer))
            {
                m_PickObj = hit.transform.gameObject;
                if(m_PickObj)
                {
                    m_Pos = hit.point;
                    PickPos();
                }
            }                        
        }
        
        // Runs every frame that reaches this point, whether or not there was a click.
        CheckNav();

        if (m_OpenMapTransparent)
        {
            CheckMapTransParent();
        }
                
        if (!LuaProxy.HasInstance())
        {
            return;
        }
        LuaProxy Lua = LuaProxy.GetInstance();
        Lua.Require("map");
        Lua.CallFunction0("map.MapUpdate");
    }

    public void CheckMapTransParent()
    {
        if (null == m_HeroObj)
        {
            return;
        }

        Vector3 heroPos = m_HeroObj.transform.position;
        // Uses Unity's approximate Vector3 equality, so tiny drifts do not trigger a new raycast.
        if (m_TransParentHeroPos == heroPos)
        {
            return;
        }
        m_TransParentHeroPos = heroPos;

        // Casts through the centre of the map camera's viewport, which depends on Awake having
        // found "MapCamera".
        Ray cameraRay = m_MapCameraObj.camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));

        RaycastHit hit;
        // On a hit the object is sent to Lua; on a miss null is sent so the Lua side can clear its
        // state.
        if (Physics.Raycast(cameraRay, out hit, 10000, 1 << m_TransLayer))
        {
            m_TransObj = hit.transform.gameObject;
            if (m_TransObj)
            {
                m_TransPos = hit.point;
                if (!LuaProxy.HasInstance())
                {
                    return;
                }
                LuaProxy Lua = LuaProxy.GetInstance();
                Lua.Require("map");
                Lua.CallFunction1("map.CSharpTransObj", m_TransObj);
            }
        }
        else
        {
            if (!LuaProxy.HasInstance())
            {
                return;
            }
            LuaProxy Lua = LuaProxy.GetInstance();
            Lua.Require("map");
            Lua.CallFunction1("map.CSharpTransObj", null);
        }
    }

    public void PickPos()
    {
        if(!LuaProxy.HasInstance())
        {
           return;
        }
        LuaProxy Lua = LuaProxy.GetInstance();
        Lua.Require("map");
        Lua.CallFunction1("map.CSharpClickMap", m_Pos);
    }    
    public void PickObj()
    {
        if (!LuaProxy.HasInstance())
        {
            return;
        }
        LuaProxy Lua = LuaProxy.GetInstance();
        Lua.Require("map");
        Lua.CallFunction1("map.ClickObj", m_PickObj);
    }
    public void EndNav()
    {
        if (!LuaProxy.HasInstance())
        {
            return;
        }
        LuaProxy Lua = LuaProxy.GetInstance();
        Lua.Require("map");
        Lua.CallFunction1("map.EndNav", m_EndNav);
    }

    private void OnDestroy()
    {
        if (!LuaProxy.HasInstance())
        {
            return;
        }
        LuaProxy Lua = LuaProxy.GetInstance();
        Lua.Require("map");
        Lua.CallFunction0("map.ClearAll");
    }
    /// <summary>
    /// obj must not be null because its position is read at once; the poll starts after m_Rate
    /// seconds.
    /// </summary>
    public void SetHero(GameObject obj)
    {        
        m_HeroObj = obj;
        m_HeroPos = m_HeroObj.transform.position;
        Invoke("CheckHeroPos", m_Rate);
    }
    /// <summary>
    /// When the hero is gone, returning before the Invoke below ends the polling chain.
    /// </summary>
    public void CheckHeroPos()
    {
        if (null == m_HeroObj)
        {
            return;
        }
        Vector3 pos = m_HeroObj.transform.position;
        if (m_HeroPos != pos)
        {
            m_HeroPos = pos;   
            SendHeroPos();
        }
        Invoke("CheckHeroPos", m_Rate);
    }
    
    /// <summary>
    /// Sends the position to map first, then asks the minimap to refresh the player's marker.
    /// </summary>
    public void SendHeroPos()
    {
        if(!LuaProxy.HasInstance())
        {
           return;
        }
        LuaProxy Lua = LuaProxy.GetInstance();
        Lua.Require("map");
        Lua.CallFunction1("map.SendHeroPos", m_HeroPos);

        Lua.Require("map.minimap");
        Lua.CallFunction0("map.minimap.RefreshMyPos");
    }
    /// <summary>
    /// A repeated index replaces the agent stored earlier.
    /// </summary>
    public void AddNav(int idx, UnityEngine.NavMeshAgent mNavMeshAgent)
    {
        m_Dict[idx] = mNavMeshAgent;
    }
    /// <summary>
    /// Unknown indexes are ignored.
    /// </summary>
    public void DelNav(int idx)
    {
        if (m_Dict.ContainsKey(idx))
        {
            m_Dict.Remove(idx);            
        }
    }
    /// <summary>
    /// An agent that stays stopped is reported again on every frame. Adding or removing agents from
    /// inside the EndNav callback would change m_Dict during enumeration, which Dictionary
    /// enumeration rejects with InvalidOperationException.
    /// </summary>
    public void CheckNav()
    {
        foreach (var item in m_Dict)
        {
            if(CheckNavEnd(item.Value))
            {
                m_EndNav = item.Key;
                EndNav();
            }
        }        
    }
    /// <summary>
    /// Example: with the agent enabled, no path pending, remainingDistance 0.3, stoppingDistance
    /// 0.5 and zero velocity, this returns true. A disabled agent or a pending path always returns
    /// false.
    /// </summary>
    public bool CheckNavEnd(NavMeshAgent mNavMeshAgent)
    {
        if (!mNavMeshAgent.pathPending && mNavMeshAgent.enabled)
        {
            if (mNavMeshAgent.remainingDistance <= mNavMeshAgent.stoppingDistance)
            {
                if (!mNavMeshAgent.hasPath || mNavMeshAgent.velocity.sqrMagnitude == 0f)
                {                    
                   return true;
                }
            }
        }
        return false;
    }
}
