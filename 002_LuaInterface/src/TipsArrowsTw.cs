/*
 * Plays three arrow sprites as a chain of alpha fades at the current touch or mouse position. Play
 * places the object, resets all three tweens and starts the first. Each finish activates and plays
 * the next sprite. The third tween's finish runs the callbacks set by AddEndCB, which include
 * hiding the object and sprites 2 and 3.
 */
using System.Reflection;
using System;

/*
 * 箭头动画特效
*/
using UnityEngine;
public class TipsArrowsTw : MonoBehaviour 
{
	private TweenAlpha tw1Alp;
	private TweenAlpha tw2Alp;
	private TweenAlpha tw3Alp;
	private Transform Sprite1;
	private Transform Sprite2;
	private Transform Sprite3;
	
	void Awake() 
	{
		Sprite1 = transform.Find("Sprite1");
		Sprite2 = transform.Find("Sprite2");
		Sprite3 = transform.Find("Sprite3");
		
		tw1Alp = Sprite1.GetComponent<TweenAlpha>();
		tw2Alp = Sprite2.GetComponent<TweenAlpha>();
		tw3Alp = Sprite3.GetComponent<TweenAlpha>();
		
		EventDelegate.Add(tw1Alp.onFinished, OnSpr1Finished);
		EventDelegate.Add(tw2Alp.onFinished, OnSpr2Finished);
	}
		
	private void OnSpr1Finished()
	{
		Sprite2.gameObject.SetActive(true);

		tw2Alp.PlayForward();
	}
	
	private void OnSpr2Finished()
	{
		Sprite3.gameObject.SetActive(true);
		
		tw3Alp.PlayForward();
	}
	
	private void OnSpr3Finished()
	{
		gameObject.SetActive(false);
		
		Sprite2.gameObject.SetActive(false);
		Sprite3.gameObject.SetActive(false);
	}
	
	public void InputPos()
	{
		//根据当前点击的位置获得对应的屏幕坐标
		Vector3 wPos = Vector3.zero;
		// On mobile with no active touch, wPos stays zero and the arrows go to the bottom-left
		// corner.
		if( CLib.IsMobile() )
		{
			if( Input.touchCount > 0 )
			{
				wPos = Input.GetTouch( 0 ).position;
			}
		}
		else
		{
			wPos = Input.mousePosition;
		}
		
		Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
			
		// Converts pixels to 0–1 viewport units: x 540 on a 1080-wide screen becomes 0.5. The z
		// value stays 0.
		wPos.x = Mathf.Clamp01( wPos.x / Screen.width );
		wPos.y = Mathf.Clamp01( wPos.y / Screen.height );

		transform.position = cam.ViewportToWorldPoint( wPos );
		
		// Raises the arrows 70 local units above the input point.
		transform.localPosition += new Vector3( 0, 70, 0 );
	}

	public void Play()
	{
		gameObject.SetActive( true );		
		
		InputPos();
		
		tw1Alp.ResetToBeginning();
		tw2Alp.ResetToBeginning();
		tw3Alp.ResetToBeginning();
		
		tw1Alp.PlayForward();
	}
	
	public void AddEndCB( EventDelegate.Callback cbFunc )
	{
		//先清理掉原本的监听函数
		System.Collections.Generic.List<EventDelegate> list = (System.Collections.Generic.List<EventDelegate>)GetField( tw3Alp, "onFinished" );
		if( list != null )
		{
			list.Clear();
		}
		
		//添加监听函数
		EventDelegate.Add( tw3Alp.onFinished, cbFunc );
		
		//添加监听函数
		EventDelegate.Add(tw3Alp.onFinished, OnSpr3Finished);
	}
	
	private object GetField(object o, string sFieldName)
	{
		System.Type objtype = o.GetType();
		FieldInfo fieldinfo = objtype.GetField(sFieldName, BindingFlags.Instance 
			| BindingFlags.Static | BindingFlags.Public 
			| BindingFlags.NonPublic | BindingFlags.InvokeMethod
			| BindingFlags.SetField);
 
		object value = fieldinfo.GetValue(o);
 
		return value;
			
	}

}
