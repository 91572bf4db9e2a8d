/*
 * Ties the render queue of effect renderers to the render queue of a UI widget's draw call plus an
 * offset, so effects sort with the UI. Each Update finds the widget on this object or its parent.
 * When the draw call's queue changes, it rewrites every listed renderer's material queue, switches
 * the material to a shader named like the current one plus "UI" if that shader exists, and sets
 * _Bounds to ClipArea. It can also set one start size on all listed particle systems.
 * InternalFindDepend, outside play mode, fills both lists from all descendants.
 */
using UnityEngine;
using System.Collections.Generic;
// UIWidget 和pEffect 共用一个DrawCall时 调整pEffect 的渲染队列。
[ExecuteInEditMode]
class RQAdjust : MonoBehaviour
{
    //特效最终的渲染序列 = rendererQOffset + 该pEffect第一个粒子的UI对象的crawCall.renQueue
    public UIWidget widget;
    /// <summary>
    /// Added to the draw call's queue; e.g. queue 3000 with offset 2 gives 3002. A sum of 0 or less
    /// leaves the materials unchanged.
    /// </summary>
    public int rendererQOffset;
    /// <summary>
    /// When set in play mode, Update returns early on frames where the queue is unchanged.
    /// </summary>
    public bool runOnlyOnce;
    //粒子系统的粒子是否要按比例变大
    public bool isNeedFit;
    /// <summary>
    /// Zero means not yet computed.
    /// </summary>
    private float FitSize;
    public List<ParticleSystem> lstParticleSystem = new List<ParticleSystem>();
    public List<Renderer> lstRenderer = new List<Renderer>();
    /// <summary>
    /// Written to each material's _Bounds property whenever the queue is reapplied.
    /// </summary>
    public Vector4 ClipArea = new Vector4(-1.0f, 1.0f, 1.0f, -1.0f);
    public float FitScole = 1.0f;
    /// <summary>
    /// -1 means no draw call queue has been seen yet, which forces the first apply.
    /// </summary>
    private int renderQueue = -1;

    private void InternalFindDepend()
    {
        // In play mode the method leaves both lists as they are.
        if (!Application.isPlaying)
        {
            lstRenderer.Clear();
            lstParticleSystem.Clear();

            Transform t = transform;
            List<Transform> objstack = new List<Transform>();
            // Breadth-first walk with objstack as a queue taken from the front, so every
            // descendant is checked, not only direct children; this object itself is not added.
            while (t != null)
            {
                foreach (Transform child in t)
                {
                    objstack.Add(child);

                    Renderer r = child.renderer;
                    if (r != null)
                    {
                        lstRenderer.Add(r);
                    }

                    ParticleSystem p = child.GetComponent<ParticleSystem>();
                    if (p != null)
                    {
                        lstParticleSystem.Add(p);
                    }
                }
                t = null;
                if (objstack.Count > 0)
                {
                    t = objstack[0];
                    objstack.RemoveAt(0);
                }
            }
        }
    }

    void Update()
    {
        // Looks on this object first, then only on the direct parent; while neither has a UIWidget
        // the lookup repeats every frame.
        if (widget == null)
        {
            widget = GetComponent<UIWidget>();

            if (widget == null)
            {
                Transform t = this.transform.parent;
                if (t != null)
                {
                    widget = t.GetComponent<UIWidget>();
                }
            }
        }

        if (widget != null)
        {
            if (widget.drawCall != null)
            {
                UIDrawCall drawcall = widget.drawCall;
                int newWidgetQueue = drawcall.renderQueue;
                // Work happens only on the first draw call seen or when its queue differs from the
                // one last applied.
                if (renderQueue == -1 || newWidgetQueue != renderQueue)
                {
                    renderQueue = newWidgetQueue;
                    int targetRenderQ = newWidgetQueue + rendererQOffset;
                    if (targetRenderQ > 0)
                    {
                        // With nothing listed, this object's own renderer is used and stays in the
                        // list for later frames.
                        if(lstRenderer.Count < 1 && renderer != null)
                        {
                            lstRenderer.Add(renderer);
                        }

                        for (int i = 0; i < lstRenderer.Count; ++i)
                        {
                            Renderer render = lstRenderer[i];
                            // In the editor the per-renderer material instance is changed; in a
                            // player the shared material is changed, which affects every renderer
                            // using it.
                            if (Application.isEditor && render.material != null)
                            {
                                render.material.renderQueue = targetRenderQ;
                                // A shader named X is swapped for one named XUI only if
                                // Shader.Find locates it; otherwise the current shader stays.
                                Shader UIShader = Shader.Find(render.material.shader.name + "UI");
                                if (UIShader != null)
                                {
                                    Material newMat = render.material;
                                    newMat.shader = UIShader;
                                    render.material = newMat;
                                }

                                render.material.SetVector("_Bounds", ClipArea);
                            }
                            else if (!Application.isEditor && render.sharedMaterial != null)
                            {
                                render.sharedMaterial.renderQueue = targetRenderQ;
                                Shader UIShader = Shader.Find(render.sharedMaterial.shader.name + "UI");
                                if (UIShader != null)
                                {
                                    Material newMat = render.sharedMaterial;
                                    newMat.shader = UIShader;
                                    render.sharedMaterial = newMat;
                                }

                                render.sharedMaterial.SetVector("_Bounds", ClipArea);
                            }
                        }
                    }
                }
                else if (runOnlyOnce && Application.isPlaying)
                {
                    // Returning here skips the particle size step below.
                    return;
                }
            }
        }

        // Falls back to this object's own particle system when none are listed.
        if(lstParticleSystem.Count < 1){
            ParticleSystem firParticle = GetComponent<ParticleSystem>();
            if(firParticle != null)
            {
                lstParticleSystem.Add(firParticle);
            }
        }

        for (int i = 0; i < lstParticleSystem.Count; ++i )
        {
            ParticleSystem particle = lstParticleSystem[i];
            if (isNeedFit)
            {
                // The first listed system's start size times FitScole is cached, then that one
                // size is written to every listed system.
                if (FitSize == 0) {
                    FitSize = particle.startSize * FitScole;
                }
                particle.startSize = FitSize;
            }
        }
    }
}
