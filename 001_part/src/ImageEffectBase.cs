using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("")] // Hide in menu
public class ImageEffectBase : MonoBehaviour {
	/// Provides a shader property that is set in the inspector
	/// and a material instantiated from the shader
	public Shader shader;
	protected virtual void Start () {
		// Disable if we don't support image effects
		if (!SystemInfo.supportsImageEffects) {
			// Return early; the shader check below is not needed once disabled.
			enabled = false;
			return;
		}
		
		// Disable the image effect if the shader can't
		// run on the users graphics card
		if (!shader || !shader.isSupported)
			enabled = false;
	}
	
	protected Material material {
		get {
			if (m_Material == null) {
				m_Material = new Material (shader);
				// Kept out of the scene and never saved, so it must be destroyed here by hand.
				m_Material.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_Material;
		}
	}
	private Material m_Material;

	protected virtual void OnDisable() {
		if( m_Material ) {
			// DestroyImmediate also works in edit mode; the next material access recreates it.
			DestroyImmediate( m_Material );
		}
	}
}
