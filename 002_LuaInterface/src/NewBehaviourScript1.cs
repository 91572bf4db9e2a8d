/*
 * Whenever the object is enabled, it copies into the inspector fields two render queues: its own
 * material's and the NGUI draw call's from its own or parent widget.
 */
using UnityEngine;

public class NewBehaviourScript1 : MonoBehaviour {

	public int renderQueue1;//专门实例化物体的编号 NewBehaviourScript标识的物体
	public int renderQueue2;//在Unity包中的编号
	void OnEnable(){
		if(renderer!=null)
			renderQueue1 = renderer.material.renderQueue;
		UIWidget ui=null;
		ui = GetComponent<UIWidget>();
		
		if(ui==null)
		{
			Transform trans = transform.parent;
			if(trans!=null)
				ui=trans.GetComponent<UIWidget>();
		}
		
		// If no widget or draw call is found, renderQueue2 keeps its previous value.
		if(ui!=null && ui.drawCall!=null)
		{
			UIDrawCall drawCall = ui.drawCall;
			renderQueue2 =  drawCall.renderQueue;
		}
	}
}
