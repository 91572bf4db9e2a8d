using UnityEngine;

public class NewBehaviourScript2 : MonoBehaviour {
	public UITexture mTex;
    public TextAsset mText;
	// Use this for initialization
	void Start () {
		// The 2x2 size is only a placeholder; LoadImage resizes the texture to the decoded image.
		Texture2D mTexture2D = new Texture2D(2,2, TextureFormat.ARGB32, false, false);
        mTexture2D.LoadImage(mText.bytes);
        mTex.mainTexture = mTexture2D;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

}
