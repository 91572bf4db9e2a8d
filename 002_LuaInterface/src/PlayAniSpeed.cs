using UnityEngine;

//注意，这个脚本，使用的时候，animation属性一定要是enable的
public class PlayAniSpeed : MonoBehaviour {
    public string iName;
    public float iSpeed = 1;
    
    void Start () {
	    if(iName != string.Empty)
        {
            // The speed is set on the named state, which is the one played.
            animation[iName].speed = iSpeed;
            animation.Play(iName);
        }
	}	
}
