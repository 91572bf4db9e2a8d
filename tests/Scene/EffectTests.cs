/*
 * Runs effect components over frames and reads the results from materials, shaders and transforms.
 * Curve components are set up on an inactive object and then started; their values are sampled
 * part way through and at the end of a one-second linear curve. The grey tests register a grey
 * template material in ResourceManager.m_ResRef before ModelGreyControl swaps shaders on a model's
 * skinned renderers, and ResetShader swaps them back. Hover components get FingerHoverEvent
 * messages sent straight to the object.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Effects: material properties along curves, grey models, hover gestures.
public class EffectTests : EngineTest
{
    [Fact]
    public void ShaderFloatCurvesBlendTheFieldAlongTheirCurve()
    {
        Material shared = new Material(Shader.Find("FX/Glow"));
        Material listed = new Material(Shader.Find("FX/Glow"));
        GameObject go = new GameObject("Glow");
        go.SetActive(false);
        MeshRenderer r = go.AddComponent<MeshRenderer>();
        r.sharedMaterial = shared;
        ShaderFloatCurve own = go.AddComponent<ShaderFloatCurve>();
        ShaderMatsFloatCurve mats = go.AddComponent<ShaderMatsFloatCurve>();
        own.m_Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        own.m_Form = 2f;
        own.m_To = 12f;
        own.m_Duration = 1f;
        own.m_FieldName = "_Glow";
        mats.m_Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        mats.m_Form = 2f;
        mats.m_To = 12f;
        mats.m_Duration = 1f;
        mats.m_FieldName = "_Glow";
        mats.m_MatList = new List<Material> { listed };
        // Both curves are configured before activation so they start with a full set of fields.
        go.SetActive(true);

        Engine.RunFrames(10);
        // 5 is 2 + (12 - 2) × 0.3, so after ten frames the curves are expected 0.3 of the way
        // through their one-second duration; the list curve writes the listed material itself.
        Assert.Equal(5f, r.material.GetFloat("_Glow"), 3);
        Assert.Equal(5f, listed.GetFloat("_Glow"), 3);
        Engine.RunFrames(30);
        // Past the duration the value rests at m_To, 12.
        Assert.Equal(12f, r.material.GetFloat("_Glow"), 3);
        // The renderer's curve works on its own copy of the material.
        Assert.Equal(0f, shared.GetFloat("_Glow"));
    }

    [Fact]
    public void ModelGreyControlFadesTheSkinsToGreyAndResetShaderPutsTheirMaterialsBack()
    {
        ResourceManager.m_ResRef["Materials/Model_GreyCtr"] = new Material(Shader.Find("Custom/TrueColorToGrey2"));
        GameObject model = new GameObject("Model");
        SkinnedMeshRenderer skin = new GameObject("Body").AddComponent<SkinnedMeshRenderer>();
        skin.transform.parent = model.transform;
        Texture2D tex = new Texture2D(2, 2);
        skin.sharedMaterial = new Material(Shader.Find("Low/TrueColorAlpha")) { mainTexture = tex };
        ModelGreyControl grey = model.AddComponent<ModelGreyControl>();

        // The swap happens in the call itself: a shader name ending in Alpha gets the Alpha grey
        // shader, and the main texture carries over.
        grey.SetDurationTime(2f);
        Assert.Equal("Custom/TrueColorToGrey2Alpha", skin.sharedMaterial.shader.name);
        Assert.Same(tex, skin.sharedMaterial.mainTexture);
        Engine.RunFrames(30);
        // After 30 frames, one second of the two, saturation is at 0.5.
        Assert.Equal(0.5f, skin.sharedMaterial.GetFloat("_Saturation"), 3);
        Assert.Equal(0.7f, skin.sharedMaterial.GetFloat("_Value"), 3);

        // ResetShader restores the original shader on the renderer.
        grey.ResetShader();
        Assert.Equal("Low/TrueColorAlpha", skin.sharedMaterial.shader.name);
    }

    [Fact]
    public void ModelGreyControlAtZeroGreysAtOnce_EachMaterialByItsOwnShader()
    {
        Material template = new Material(Shader.Find("Custom/TrueColorToGrey2"));
        template.SetFloat("_Saturation", 1f);
        template.SetFloat("_Value", 1f);
        ResourceManager.m_ResRef["Materials/Model_GreyCtr"] = template;
        GameObject model = new GameObject("Model");
        SkinnedMeshRenderer skin = new GameObject("Body").AddComponent<SkinnedMeshRenderer>();
        skin.transform.parent = model.transform;
        skin.sharedMaterials = new Material[] { new Material(Shader.Find("Low/TrueColorAlpha")), new Material(Shader.Find("Mobile/Diffuse")) };

        // A zero duration jumps to the end state within the call, without running a frame.
        model.AddComponent<ModelGreyControl>().SetDurationTime(0f);

        Material[] grey = skin.sharedMaterials;
        // Each material picks its grey shader from its own: the Alpha shader gets an Alpha grey
        // variant, Mobile/Diffuse gets the plain one.
        Assert.Equal("Custom/TrueColorToGrey2Alpha", grey[0].shader.name);
        Assert.Equal("Custom/TrueColorToGrey2", grey[1].shader.name);
        // The end state is saturation 0 and value 0.7, though the template held 1 for both.
        Assert.Equal(0f, grey[1].GetFloat("_Saturation"));
        Assert.Equal(0.7f, grey[1].GetFloat("_Value"), 3);
    }

    [Fact]
    public void HoverGesturesSwapTheMaterialAndScaleUntilTheFingerLeaves()
    {
        Material normal = new Material(Shader.Find("Tile"));
        Material hover = new Material(Shader.Find("TileLit"));
        GameObject tile = new GameObject("Tile", typeof(MeshRenderer));
        tile.renderer.sharedMaterial = normal;
        tile.transform.localScale = new Vector3(2f, 2f, 2f);
        tile.AddComponent<TBHoverChangeMaterial>().hoverMaterial = hover;
        tile.AddComponent<TBHoverChangeScale>();
        // A frame first lets both hover components start with the normal material and a scale of
        // 2.
        Engine.RunFrames(1);

        tile.SendMessage("OnFingerHover", new FingerHoverEvent { Phase = FingerHoverPhase.Enter });
        // The second Enter changes nothing: scale 3 is one step of 1.5 times the original 2, not
        // two.
        tile.SendMessage("OnFingerHover", new FingerHoverEvent { Phase = FingerHoverPhase.Enter });
        Assert.Same(hover, tile.renderer.sharedMaterial);
        Assert.Equal(new Vector3(3f, 3f, 3f), tile.transform.localScale);

        tile.SendMessage("OnFingerHover", new FingerHoverEvent { Phase = FingerHoverPhase.Exit });
        // Exit restores the very material object and the scale held before the hover.
        Assert.Same(normal, tile.renderer.sharedMaterial);
        Assert.Equal(new Vector3(2f, 2f, 2f), tile.transform.localScale);
    }
}
