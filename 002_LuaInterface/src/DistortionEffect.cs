using UnityEngine;

/// <summary>
/// Screen distortion on a camera under CamObj. DistortionMgr switches it on while a DistortionObj
/// lives and off when the last one is gone. Each frame is drawn through the shader with
/// m_NoiseTex offsetting the picture by _Force: the DistortionObj's value along its curve when it
/// controls the force, else m_Force.
/// </summary>
public class DistortionEffect : ImageEffectBase
{
    public Texture m_NoiseTex;
    public float m_Force = 0.02f;

    private DistortionObj m_Obj;

    protected override void Start()
    {
        base.Start();
        // Off until a DistortionObj asks for it.
        if (m_Obj == null)
        {
            enabled = false;
        }
    }

    public void DoDistort(DistortionObj dobj)
    {
        m_Obj = dobj;
        enabled = SystemInfo.supportsImageEffects && shader != null && shader.isSupported;
    }

    public void CancelDistort()
    {
        m_Obj = null;
        enabled = false;
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // The latest DistortionObj may be destroyed before the others; then m_Force applies.
        float fForce = m_Force;
        if (m_Obj != null && m_Obj.IsControlForce())
        {
            fForce = m_Obj.GetForceValue();
        }
        material.SetTexture("_NoiseTex", m_NoiseTex);
        material.SetFloat("_Force", fForce);
        Graphics.Blit(source, destination, material);
    }
}
