/*
 * Takes one location reading on a persistent GPS object and publishes it in the static fields N
 * (latitude) and E (longitude). GPSInit creates that object, and its Start runs StartGPS. StartGPS
 * waits for the user to enable location, starts the service, waits out initialization, then copies
 * a single reading. On Failed the object destroys itself, and OnDestroy then stops the location
 * service.
 */
using UnityEngine;
using System.Collections;

public class GPS : MonoBehaviour {

	public static string GLOBAL_OBJECT = "GPS";
	/// <summary>
	/// Stays 0 until StartGPS succeeds, and is written once, not kept up to date.
	/// </summary>
	public static float N = 0;//纬度
	public static float E = 0;//经度
	
	//检查手机是否开启GPS定位
	public static bool IsRunning()
	{
		return Input.location.isEnabledByUser && Input.location.status == LocationServiceStatus.Running;
	}


	//初始化
	public static void GPSInit()
	{
		// Looking the object up by name first means repeated calls reuse one object; after a
		// failure has destroyed it, a new one is made.
		GameObject gps = GameObject.Find(GLOBAL_OBJECT);
		if(gps == null) {
			gps = new GameObject(GLOBAL_OBJECT);
			gps.AddComponent<GPS>();
			DontDestroyOnLoad(gps);
		}
	}


	void OnDestroy()
	{
		Input.location.Stop();
	}

	// Use this for initialization
	void Start () {
		StartCoroutine(StartGPS());  
	}

	/// <summary>  
	/// 开启定位  
	/// </summary>  
	/// <returns></returns>  
	IEnumerator StartGPS()  
	{
		//只要配置了该选项，android还是ios就会自动弹出询问对话框
		while (!Input.location.isEnabledByUser)  
		{
			//如果没有开启 定位服务  
			yield return new WaitForSeconds(1);    
		}

		//开启定位 传入参数是精准度和距离  
		//distanceFilter这个距离是映射到现实世界 即代表只有当前在现实世界中的位置与上一次获取的坐标有了该阀值大小的差距时才会更新  
		//desiredAccurary 值越大 误差越大（越发不精确） 这个精度是映射到真实世界的米距离  
		Input.location.Start(10f,10f);     

		//获取完成  
		while (Input.location.status == LocationServiceStatus.Initializing)  
		{     
			yield return new WaitForSeconds(1);     
		}     

		if (Input.location.status == LocationServiceStatus.Failed) {     
			//连接失败   
			Destroy(this.gameObject);//gps定位失败就销毁gameobject  
		} else {     
			//连接成功  
			LocationInfo info = Input.location.lastData;
			GPS.N = info.latitude;
			E = Input.location.lastData.longitude;
			yield return new WaitForSeconds(1);
		}       

		yield break;
	}
}
