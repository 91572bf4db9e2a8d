/*
 * Builds chat bubbles in code and checks how they lay out text and react to their targets.
 * UIChatItemTests registers the atlas, label and face prefabs in ResourceManager.m_ResRef before
 * each test, so the items load them by path; each item gets its back sprite while inactive and is
 * read back through its active labels. TalkControlTests attaches a TalkControl to a bubble that
 * follows a target and reads the Lua log for the calls made when the bubble goes away.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Chat bubbles: the layout of a chat line, and a talk bubble telling Lua that it is gone.
public class UIChatItemTests : EngineTest
{
    // The loaded templates, under UIChatItem2's paths: the face atlas, and a label whose font is 10
    // pixels a character at 20 points.
    public UIChatItemTests()
    {
        GameObject atlas = new GameObject("Faces", typeof(UIAtlas));
        atlas.GetComponent<UIAtlas>().spriteList.Add(new UISpriteData { name = "12" });
        GameObject label = new GameObject("Label", typeof(UILabel));
        label.GetComponent<UILabel>().mTrueTypeFont = new Font();
        ResourceManager.m_ResRef["Atlases/main3"] = atlas;
        ResourceManager.m_ResRef["Prefabs/UI/UIChatLabel"] = label;
        ResourceManager.m_ResRef["Prefabs/UI/UIChatFace"] = new GameObject("Face", typeof(UISprite));
    }

    /// <summary>
    /// Deactivates the item and gives it a child sprite named back, so the chat component added
    /// afterwards finds back on its first Awake; labels and faces are created under it.
    /// </summary>
    static UISprite Back(GameObject item)
    {
        item.SetActive(false);
        UISprite back = new GameObject("back", typeof(UISprite)).GetComponent<UISprite>();
        back.transform.parent = item.transform;
        return back;
    }

    [Fact]
    public void UIChatItemSplitsFacesFromTextAndCarriesAColourTagAcrossAWrappedLine()
    {
        GameObject item = new GameObject("UIChatItem");
        UISprite back = Back(item);
        UIChatItem chat = item.AddComponent<UIChatItem>();
        chat.FaceAtlasPath = "Atlases/main3";
        chat.LabelPrefabPath = "Prefabs/UI/UIChatLabel";
        chat.FacePrefabPath = "Prefabs/UI/UIChatFace";
        chat.MaxLineWidth = 100;
        item.SetActive(true);

        // Braces mark a face by sprite name, and the colour tag applies to the text after it.
        chat.chattext = "ab{12}[ff0000]cdefghijklmn";

        // With 10-pixel characters "ab" is 20 wide, which is why the face starts at x 20; the
        // wrapped half repeats [ff0000] so it keeps its colour.
        Assert.Equal(new[] { "ab", "[ff0000]cdef", "[ff0000]ghijklmn" }, Texts(back));
        Transform face = back.transform.Find("face");
        Assert.Equal("12", face.GetComponent<UISprite>().spriteName);
        // The face follows "ab" and sits 12 pixels lower (32 high against 20-point text); so does the
        // wrapped line, one cell (30) below.
        Assert.Equal(new Vector3(20f, -12f, 0f), face.localPosition);
        Assert.Equal(new Vector3(0f, -42f, 0f), back.transform.GetChild(3).localPosition);
        // Height 62 is the wrapped line's top at -42 plus its 20-point text.
        Assert.Equal(62, back.height);

        chat.chattext = "hi";
        Assert.Equal(new[] { "hi" }, Texts(back));
        // Four children remain after the shorter message: the earlier labels and face are hidden
        // and kept, not destroyed.
        Assert.Equal(4, back.transform.childCount);
    }

    [Fact]
    public void UIChatItem2ShowsOnlyTheNewMessageWhenItsTextChanges()
    {
        GameObject item = new GameObject("UIChatItem2");
        UISprite back = Back(item);
        UIChatItem2 chat = item.AddComponent<UIChatItem2>();
        item.SetActive(true);

        // UIChatItem2 uses its own default paths, the ones the constructor registered.
        chat.chattext = "ab{12}";
        chat.chattext = "hi";

        Assert.Equal(new[] { "hi" }, Texts(back));
        // The face from the first message is only deactivated.
        Assert.False(back.transform.Find("face").gameObject.activeSelf);
    }

    /// <summary>
    /// Collects the text of every active label under back in child order, skipping hidden ones and
    /// the face sprite.
    /// </summary>
    static string[] Texts(UISprite back)
    {
        List<string> texts = new List<string>();
        foreach (Transform t in back.transform)
        {
            if (t.gameObject.activeSelf && t.GetComponent<UILabel>() != null)
            {
                texts.Add(t.GetComponent<UILabel>().text);
            }
        }
        return texts.ToArray();
    }
}

public class TalkControlTests : LuaTest
{
    [Fact]
    public void TalkControlRemovesTheBubbleFromLuaWhenItsTargetGoesOrItsTimeIsUp()
    {
        // said follows npc; onMap follows a guard that stays active, so only its showTime can end
        // it.
        GameObject npc = new GameObject("Npc");
        GameObject said = Bubble(npc, 1);
        said.GetComponent<TalkControl>().playerId = 7;
        said.GetComponent<TalkControl>().npcPos = 2;
        GameObject onMap = Bubble(new GameObject("Guard"), 1);
        onMap.GetComponent<TalkControl>().npcId = 4;

        // Two frames let both bubbles start before npc is deactivated.
        Engine.RunFrames(2);
        npc.SetActive(false);
        Engine.RunFrames(1);
        Assert.True(Logged("chat.net.DelTalk 7") && Logged("npcsay.DelTalk 2"));
        // Unity's == reports a destroyed object as null, so this checks the bubble was destroyed
        // once its target was hidden; DelTalk is sent with both playerId and npcPos.
        Assert.True(said == null);
        Assert.False(Logged("npcsay.DelMapTalk 4"));

        // 30 more frames carry the run past onMap's one-second showTime, when DelMapTalk goes out
        // with npcId 4.
        Engine.RunFrames(30);
        Assert.True(Logged("npcsay.DelMapTalk 4"));
        Assert.True(onMap == null);
    }

    /// <summary>
    /// Sets the follow target and show time while inactive so both are in place before the
    /// components wake.
    /// </summary>
    static GameObject Bubble(GameObject target, int showTime)
    {
        GameObject bubble = new GameObject("Talk");
        bubble.SetActive(false);
        bubble.AddComponent<UIFollowTarget>().target = target.transform;
        bubble.AddComponent<TalkControl>().showTime = showTime;
        bubble.SetActive(true);
        return bubble;
    }
}
