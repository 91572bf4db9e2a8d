/*
 * Plays a wave over the children: each one rises and then falls in y, starting duration * index
 * seconds later. When the last child finishes falling, the whole wave restarts. Children showing
 * sprite "txt_dian" or label "." rise 5 instead of 8.
 */
using UnityEngine;

public class UICtrlArtFontTween : MonoBehaviour {
    
	private float duration = 0.2f;
	private int defHeight = 8;
	private int defPointHeight = 5;
	// Use this for initialization
	void Start () {
		PlayAnim ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void PlayAnim()
	{
		if(transform.childCount > 0)
		{
			for(int i = 0; i < transform.childCount; ++i)
			{
				Transform child = transform.GetChild(i);
				
				// The first two existing TweenPositions are reused. Two are added only when the
				// child has none.
				TweenPosition[] twPosArray = child.gameObject.GetComponents<TweenPosition>();
				if(twPosArray.Length == 0)
				{
					twPosArray = new TweenPosition[2];
					twPosArray[0] = child.gameObject.AddComponent<TweenPosition>();
					twPosArray[1] = child.gameObject.AddComponent<TweenPosition>();
				}
					
				TweenPosition twPos0 = twPosArray[0];
				TweenPosition twPos1 = twPosArray[1];

				int height = defHeight;
				UISprite sp = child.gameObject.GetComponent<UISprite>();
				if(sp)
				{
					if(sp.spriteName == "txt_dian")
					{
						height = defPointHeight;
					}
				}
				else
				{
					UILabel lab = child.gameObject.GetComponent<UILabel>();
					if(lab.text == ".")
					{
						height = defPointHeight;
					}
				}


				twPos0.from = new Vector3(child.localPosition.x, 0, 0);
				twPos0.to = new Vector3(child.localPosition.x, height, 0);
				twPos0.duration = duration;
				// With 0.2 s, the child at index 2 rises at 0.4 s and falls at 0.6 s.
				twPos0.delay = i * duration;
				
				twPos1.from = new Vector3(child.localPosition.x, height, 0);
				twPos1.to = new Vector3(child.localPosition.x, 0, 0);
				twPos1.duration = duration;
				twPos1.delay = (i+1) * duration;
				
				twPos1.ResetToBeginning();
				twPos0.ResetToBeginning();
				twPos0.PlayForward();
				twPos1.PlayForward();
				
				// The Count check keeps each PlayAnim call from adding another restart handler to
				// the same tween.
				if(i == transform.childCount - 1 && twPos1.onFinished.Count == 0)
				{
					EventDelegate.Add(twPos1.onFinished, delegate() {
						PlayAnim();
					
					});
				}
					
			}
		}
	}
}
