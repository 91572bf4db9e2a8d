// Small replacement for the NGUI plug-in: UISprite, UIAtlas and UISpriteData, written from the project's
// callers.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteData
{
    public string name = "Sprite";
}

public class UIAtlas : MonoBehaviour
{
    public Material spriteMaterial { get; set; }
    public List<UISpriteData> spriteList { get; set; } = new List<UISpriteData>();

    public UISpriteData GetSprite(string name)
    {
        return string.IsNullOrEmpty(name) ? null : spriteList.Find(s => s.name == name);
    }
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;

    public override Material material { get { return atlas != null ? atlas.spriteMaterial : null; } }
}
