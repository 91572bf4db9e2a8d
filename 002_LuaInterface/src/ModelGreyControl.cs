/*
 * Greys out the skinned meshes under this object, with an optional fade from full colour, and can
 * later restore their original materials. SetDurationTime saves each renderer's materials by
 * instance id and replaces them with copies of Model_GreyCtr that keep each main texture and use a
 * grey shader picked from the source shader. Update then lowers _Saturation and _Value each frame
 * until fCurTime reaches fDurationTime. ResetShader puts the saved arrays back and stops the fade,
 * and SetSaveMaterial only saves them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelGreyControl : MonoBehaviour 
{
    /// <summary>
    /// Filled by SetDurationTime or SetSaveMaterial. Update only touches it after a nonzero
    /// duration is set, since both times start at zero.
    /// </summary>
    SkinnedMeshRenderer[] mts;
    /// <summary>
    /// Slope of the fade, fStart / fDurationTime.
    /// </summary>
    float fRatio = 0.0f;
    float fDurationTime = 0.0f;
    float fCurTime = 0.0f;
    /// <summary>
    /// Saturation and value at the start of a fade.
    /// </summary>
    float fStart = 1.0f;

    /// <summary>
    /// Shared shader caches, looked up on first use by the properties below.
    /// </summary>
    public static Shader _shApha;
    public static Shader _shCutOut;
    public static Shader _shN;

    public static Shader shApha {
        get
        {
            if (!_shApha)
            {
                _shApha = Shader.Find("Custom/TrueColorToGrey2Alpha");
            }
            return _shApha;
        }
    }

    public static Shader shCutOut
    {
        get
        {
            if (!_shCutOut)
            {
                _shCutOut = Shader.Find("Custom/TrueColorToGrey2CutOut");
            }
            return _shCutOut;
        }
    }

    public static Shader shN
    {
        get
        {
            if (!_shN)
            {
                _shN = Shader.Find("Custom/TrueColorToGrey2");
            }
            return _shN;
        }
    }

    /// <summary>
    /// Saved material arrays keyed by renderer instance id; a later save overwrites an earlier one.
    /// </summary>
    Dictionary<int, Material[]> saveMater = new Dictionary<int, Material[]>();

	// Use this for initialization
	void Start () 
    {
	    fCurTime = 0.0f;
	}

    public void SetDurationTime(float value)
    {
        fCurTime = 0.0f;
        fDurationTime = value;
        mts = this.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(false);
        // With zero duration fRatio keeps its old value, materials go straight to saturation 0 and
        // value 0.7, and Update never runs the fade.
        if (fDurationTime != 0.0f)
        {
            fRatio = fStart / fDurationTime;
        }
        Material material = ResourceManager.GetResource("Materials/Model_GreyCtr", this.gameObject) as Material;
        foreach (SkinnedMeshRenderer mt in mts)
        {
            if (!mt)
            {
                continue;
            }

            // 存储材质
            saveMater[mt.GetInstanceID()] = mt.materials;
            Material[] cMaterials = new Material[mt.materials.Length];

            for (int i = 0; i < mt.materials.Length; i++)
            {
                Material srcMaterial = mt.materials[i];
                // Cutout and alpha source shaders get matching grey variants; all others use the
                // plain one.
                Shader sh = shN;
                if (srcMaterial.shader.name == "CGwell FX/FalloffTransparentTexture" || srcMaterial.shader.name == "Low/TrueColorCutOut")
                {
                    sh = shCutOut;
                }
                else if (srcMaterial.shader.name == "CGwell FX/FalloffTextureAlpha" || srcMaterial.shader.name == "Low/TrueColorAlpha")
                {
                    sh = shApha;
                }
                Texture mainTexture = srcMaterial.mainTexture;
                cMaterials[i] = Object.Instantiate(material) as Material;
                cMaterials[i].mainTexture = mainTexture;
                cMaterials[i].shader = sh;
                if (fDurationTime != 0.0f)
                {                    
                    cMaterials[i].SetFloat("_Saturation", fStart);
                    cMaterials[i].SetFloat("_Value", fStart);
                }
                else
                {
                    cMaterials[i].SetFloat("_Saturation", 0.0f);
                    cMaterials[i].SetFloat("_Value", 0.7f);
                }                
            }
            mt.materials = cMaterials;
        }
        
    }

    public void SetSaveMaterial()
    {
        mts = this.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(false);
        if (mts.Length == 0)
        {
            return;
        }
        try
        {            
            foreach (SkinnedMeshRenderer mt in mts)
            {
                if (!mt)
                {
                    continue;
                }

                // 存储材质
                saveMater[mt.GetInstanceID()] = mt.materials;
            }
        }
        catch
        {
            return;
        }
    }

    public void ResetShader()
    {
        // Setting fCurTime to the duration makes Update stop fading.
        fCurTime = fDurationTime;
        try
        {
            foreach (SkinnedMeshRenderer mt in mts)
            {
                if (!mt)
                {
                    continue;
                }
                int id = mt.GetInstanceID();
                // A renderer without a saved entry makes the indexer throw, and the catch stops
                // restoring the renderers that follow.
                mt.materials = saveMater[id];
            }
        }
        catch
        {
            return;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (fCurTime >= fDurationTime)
        {
            return;
        }
        fCurTime += Time.deltaTime;
        foreach (SkinnedMeshRenderer mt in mts)
        {
            for (int i = 0; i < mt.materials.Length; i++)
            {
                Material material = mt.materials[i];
                // Example: duration 2 gives fRatio 0.5. At fCurTime 0.5 saturation is 0.75 and
                // value 0.75; at 1.6 saturation is 0.2 and value is held at 0.7.
                material.SetFloat("_Saturation", fRatio * (fDurationTime - fCurTime));
                material.SetFloat("_Value", Mathf.Max(fRatio * (fDurationTime - fCurTime), 0.7f));
            }
        }
    }
}
