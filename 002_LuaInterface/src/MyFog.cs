/*
 * Turns the global fog setting on or off for only the camera this is attached to. It overrides
 * RenderSettings.fog before that camera renders and restores the saved value afterwards.
 */
using UnityEngine;

public class MyFog : MonoBehaviour 
{
	// Usage: attach it to a camera.
	
	public bool fog;
	public Color fogColor;
	public float fogDensity;
	public float linearFogStart;
	public float linearFogEnd;
	public Color ambientLight;
	public float haloStrength;
	public float flareStrength;
	public float flareFadeSpeed;
    private bool previousFog;
    private Color previousFogColor;
    private float previousFogDensity;
    private float previousLinearFogStart;
    private float previousLinearFogEnd;
    private Color previousAmbientLight;
    private float previousHaloStrength;
    private float previousFlareStrength;
    private float previousFlareFadeSpeed;
	
	void OnPreRender () 
	{
		// Save defaults.
        previousFog = RenderSettings.fog;
 
		// Either branch leaves RenderSettings.fog equal to the fog field.
		if (fog) 
		{
			// Set fog.
			RenderSettings.fog = fog;
		} else {
			RenderSettings.fog = false;
		}
	}
	
	void OnPostRender () 
	{
		RenderSettings.fog = previousFog;
	}
}
