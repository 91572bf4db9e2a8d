using UnityEngine;

public class TestPlayuAnimator : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    #region Event处理
	//animator播放完毕 隐藏Animator 播放第一个
	public void AnimatorEndEvent()
    {
        // Meant as an animation event: toggling active restarts the object, and the Animator stays
        // disabled.
        Animator kAnimator = gameObject.GetComponent<Animator>();
        if (kAnimator != null)
        {
            kAnimator.enabled = false;
            gameObject.SetActive(false);
            gameObject.SetActive(true);
        }
    }
    #endregion

}
