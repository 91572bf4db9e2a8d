/*
 * A talk bubble that destroys itself after showTime seconds, or earlier once its UIFollowTarget
 * target is missing or inactive. Before destroying itself it asks Lua to remove the talk entries
 * for whichever IDs are set.
 */
using UnityEngine;

public class TalkControl : MonoBehaviour
{

    private string labelContent;
    public int showTime = 5;    //显示5秒

    [HideInInspector]
    public int playerId = -1;
    [HideInInspector]
    public int npcPos = -1;
    [HideInInspector]
    public int npcId = -1;

    void Start()
    {
        // Destruction is scheduled after showTime seconds.
        Invoke("DestroyTalkObject", showTime);
    }

    void DestroyTalkObject()
    {

        // -1 means unset. Each ID that is set calls its own Lua delete, so more than one can run.
        if (playerId != -1 && LuaProxy.HasInstance())
        {
            LuaProxy luaproxy = LuaProxy.GetInstance();
            luaproxy.Require("chat.net");
            luaproxy.CallFunction("chat.net.DelTalk", playerId);
        }

        //删除npc的说话信息
        if (npcPos != -1 && LuaProxy.HasInstance())
        {
            LuaProxy luaProxy = LuaProxy.GetInstance();
            luaProxy.Require("npcsay");
            luaProxy.CallFunction("npcsay.DelTalk", npcPos);
        }

        //删除地图中的说话信息
        if (npcId != -1 && LuaProxy.HasInstance())
        {
            LuaProxy luaProxy = LuaProxy.GetInstance();
            luaProxy.Require("npcsay");
            luaProxy.CallFunction("npcsay.DelMapTalk", npcId);
        }

        Object.Destroy(gameObject);
    }
    void Update()
    {
        // Needs a UIFollowTarget component on the same object.
        Transform targetTransform = gameObject.GetComponent<UIFollowTarget>().target;
        if (targetTransform == null || !targetTransform.gameObject.activeSelf)
        {
            DestroyTalkObject();
        }
    }

}
