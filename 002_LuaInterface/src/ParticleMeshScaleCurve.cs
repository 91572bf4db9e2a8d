/*
 * Scales the mesh drawn by a ParticleSystemRenderer over the particle lifetime, using one curve
 * per axis. Awake swaps in a private copy of the renderer's mesh and saves its vertices. OnEnable
 * records when emission begins after the start delay. Update maps elapsed time to a fraction of
 * startLifetime, evaluates the curves, and rewrites the copy's vertices only when the scale has
 * changed. If the renderer has no mesh, Update does nothing.
 */
using UnityEngine;

/// <summary>
/// 粒子缩放
/// </summary>
public class ParticleMeshScaleCurve : MonoBehaviour
{
    private MeshRenderer MeshRendererCP = null;
    private MeshFilter MeshFilterCP = null;
    private Mesh mesh = null;
    private Vector3[] vertices;
    private Vector3[] originalVertices;

    private ParticleSystemRenderer ParticleSystemRendererCP = null;
    private ParticleSystem ParticleSystemCP = null;
    private float startTime = 0.0f;

    private Vector3 scale = Vector3.one;
    private Vector3 preScale = Vector3.one;

    /// <summary>
    /// The default curve stays at 1 over 0 to 1, so the mesh keeps its size.
    /// </summary>
    public AnimationCurve scaleX = new AnimationCurve(new Keyframe[] { new Keyframe(0.0f, 1.0f), new Keyframe(1.0f, 1.0f) });
    public AnimationCurve scaleY = new AnimationCurve(new Keyframe[] { new Keyframe(0.0f, 1.0f), new Keyframe(1.0f, 1.0f) });
    public AnimationCurve scaleZ = new AnimationCurve(new Keyframe[] { new Keyframe(0.0f, 1.0f), new Keyframe(1.0f, 1.0f) });

    private void Awake()
    {
        ParticleSystemCP = GetComponent<ParticleSystem>();
        ParticleSystemRendererCP = GetComponent<ParticleSystemRenderer>();

        if (ParticleSystemRendererCP.mesh == null)
        {
            return;
        }

        // Editing a copy leaves the renderer's original mesh asset untouched.
        mesh = Instantiate(ParticleSystemRendererCP.mesh) as Mesh;

        ParticleSystemRendererCP.mesh = mesh;

        originalVertices = new Vector3[mesh.vertices.Length];
        vertices = new Vector3[mesh.vertices.Length];
        for (int i = 0; i < mesh.vertices.Length; i++)
        {
            this.originalVertices[i] = new Vector3(mesh.vertices[i].x, mesh.vertices[i].y, mesh.vertices[i].z);
        }
    }

    private void OnEnable()
    {
        startTime = Time.time + ParticleSystemCP.startDelay;
    }

    private void Update()
    {
        if (mesh == null)
        {
            return;
        }

        // Not clamped. With startDelay 0.5 and startLifetime 2, 1.5 seconds after enable gives
        // (1.5-0.5)/2 = 0.5; before the delay the value is negative.
        float percent = (Time.time - startTime) / ParticleSystemCP.startLifetime;
        scale = new Vector3(scaleX.Evaluate(percent), scaleY.Evaluate(percent), scaleZ.Evaluate(percent));

        if (scale == preScale)
        {
            return;
        }

        for (int i = 0; i < originalVertices.Length; i++)
        {
            // Each frame starts again from the saved vertices, so scaling never compounds.
            vertices[i] = new Vector3(originalVertices[i].x, originalVertices[i].y, originalVertices[i].z);
            vertices[i].Scale(scale);
            mesh.vertices = vertices;
        }

        preScale = scale;
    }
}
