using UnityEngine;

public class DontDestroy : MonoBehaviour {
	
	/// <summary>
	/// Unity keeps only root objects across scene loads, and keeps their children with them.
	/// </summary>
	void Awake () {
		// makes the object not bo to destroy automaticly when loading a new scene.
        DontDestroyOnLoad(gameObject);
	}
}
