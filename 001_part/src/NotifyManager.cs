using System;
using System.Collections.Generic ;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 使用方法,直接用AddNotification(ID,"message","1,11:00:00;5,20:30:00"), 
/// 游戏进入后台时设置通知,回到游戏时取消通知,ID 为编号,不能重复
/// triggerAtTime 的格式如下,分号之间的为一组提示:逗号前的数字代表星期几(1-7,7代表星期日), 11:00:00 代表触发的时候点
/// 
/// 可以根据不同的方法,设计不同的提示内容,比如微信排行,微博排行,游戏排行, 本地排行,升级所需的玩的时间,就完全不去理会升级,叫玩家来玩好了.
/// </summary>
public class NotifyManager : MonoBehaviour {
	/// <summary>
	/// 通知信息结构
	/// </summary>
	private class NotifyInfo{
		/// <summary>
		/// The nid.
		/// 编号,相同编号的通知消息,将会被替换
		/// </summary>
		public int nid;
		/// <summary>
		/// The message.
		/// 消息内容
		/// </summary>
		public string message;
		/// <summary>
		/// The trigger at time.
		/// 触发时间：
		/// 数据为1,11:00:00 代表每周一的11:00:00 触发
		/// 具有如下特征 数据之间用分号,星期与时间之间用逗号，时间用 ：
		/// 格式:1,11:00:00;7,11:00:00
		/// </summary>
		public string triggerAtTime;
	}

	/// <summary>
	/// 开始ID启始值
	/// </summary>
	private static int m_StartNid = -1;
	/// <summary>
	/// 存储启始ID与通知内容
	/// </summary>
	private static Dictionary<int, NotifyInfo> m_NotifyInfoList = new Dictionary<int, NotifyInfo> ();

	/// <summary>
	/// The j  vclass.
	/// 创建JAVA对像，保证在UNITY 内部持有这个对像
	/// </summary>
	private static AndroidJavaClass m_JavaClass = new AndroidJavaClass("com.griffin.android.gameplugins.helper.AndroidNotificationManager");
	private bool tokenSent;


	void Awake(){
		// Clears anything scheduled during the last backgrounding, so reminders from an earlier
		// session never fire while the game is open.
		CancelAll ();
	}
	/// <summary>
	/// Creates the notification object.
	/// 创建NotifyManager对像，防止创建多个对像，节省内存资源
	/// </summary>
	public static void CreateNotificationObject(){
		// Any object with this name counts as present, whether or not it carries the component.
		GameObject notifyObject = GameObject.Find ("NotifyManager");
		if (notifyObject == null) {
			notifyObject = new GameObject ("NotifyManager");
			// Keeps the object across scene loads so pause and resume events still arrive.
			DontDestroyOnLoad (notifyObject);
			notifyObject.AddComponent<NotifyManager> ();
		}
	}

	/// <summary>
	/// Adds the notification.
	/// 此方法用来直接将生存下次提醒的数据保存，在程序进入后台时，才真正存储到手机中
	/// triggerAtTime 的格式如下,分号之间的为一组提示:逗号前的数字代表星期几(1-7,7代表星期日), 11:00:00 代表触发的时候点
	/// 
	/// 可以根据不同的方法,设计不同的提示内容,比如微信排行,微博排行,游戏排行, 本地排行,升级所需的玩的时间,就完全不去理会升级,叫玩家来玩好了.
	/// </summary>
	/// <param name="nid">Nid.编号，编号相相同，会被替换</param>
	/// <param name="message">Message.发送的消息信息</param>
	/// <param name="triggerAtTime">Trigger at time.要触发的时间</param>
	public static void AddNotification(int nid,string message,string triggerAtTime){
		CreateNotificationObject ();
		NotifyInfo notifyInfo = new NotifyInfo ();
		notifyInfo.nid = nid;
		notifyInfo.message = message;
		notifyInfo.triggerAtTime = triggerAtTime;
		// Indexer assignment replaces an entry with the same nid instead of throwing on a
		// duplicate.
		m_NotifyInfoList [nid] = notifyInfo;			
	}
	
	/// <summary>
	/// Raises the application pause event.
	/// 当游戏运行,进后台时,就进行通知处理，否则就取消通知
	/// </summary>
	/// <param name="isPause">If set to <c>true</c> is pause.</param>
	void OnApplicationPause(bool isPause){	
		if (isPause)
		{
			// The queue is never cleared here, so every entry is scheduled again on each
			// backgrounding after the resume cancel.
			foreach (NotifyInfo notifyInfo in m_NotifyInfoList.Values){
				SetNotification(notifyInfo);
			}
		}else{
			CancelAll();
		}
	}

	/// <summary>
	/// Sends the notification.
	/// 发送第一次通知
	/// </summary>
	/// <param name="sMessage">First Notify content</param>
	public static void SendNotification(string sMessage){
		//当程序启动时为了解决通知编号重复的问题，先取当前的毫秒数，如果不能从TickCount 
		//取东西 那么就以一个启始值开始并逐次加1用来保证通知编号不重复
		try
		{
			if (m_StartNid == -1)
			{
				// First id is TickCount plus one; later ids count up and wrap to negative past
				// int.MaxValue.
				m_StartNid = System.Environment.TickCount;
			}
		}
		catch (System.Exception)
		{
			m_StartNid = 65536;
		}
		m_StartNid++;//发送通知的编号每次发送时加1
		int nid = m_StartNid;
		m_JavaClass.CallStatic("SendNotification",nid, sMessage);
	}

	/// <summary>
	/// Sets the notification.
	/// 此方法，真正保存通知消息到手机中，当程序退出后台时才真正起作用
	/// </summary>
	/// <param name="notifyInfo">Notify info.通知消息的存储信息</param>
	private static void SetNotification(NotifyInfo notifyInfo){
		List<DateTime> listRealTime = GetRealTriggerTime (notifyInfo.triggerAtTime);
		foreach (DateTime realTime in listRealTime){
			// Same pattern that the trigger strings are parsed with below.
			var str=realTime.ToString("yyyy-MM-dd H:mm:ss");
			m_JavaClass.CallStatic("Send",notifyInfo.nid,notifyInfo.message,str);
		}
	}
	void Update()
	{
	}
	/// <summary>
	/// Cancels all.
	/// 取消所有消息
	/// </summary>
	public static void CancelAll(){
		m_JavaClass.CallStatic ("CancelAll");
	}
	
	/// <summary>
	/// Cancels the ID.
	/// 根据编号取消通知
	/// </summary>
	/// <param name="nid">Nid.</param>
	public static void CancelID(int nid){
		// Only ids queued through AddNotification are cancelled; any other id is ignored.
		if (!m_NotifyInfoList.ContainsKey (nid)) {
			return;
		}
		m_NotifyInfoList.Remove (nid);
		m_JavaClass.CallStatic("CancelID",nid);
	}

	/// <summary>
	/// Gets the real trigger time.
	/// 根据String 的格式解析出，时间，转化为10月1日11:00 格式
	/// </summary>
	/// <returns>The real trigger time.</returns>
	/// <param name="triggerTime">Trigger time.</param>
	private static List<DateTime> GetRealTriggerTime(string triggerTime){
		List<DateTime> result = new List<DateTime>();
		string[] strRealTimes = triggerTime.Split (';');
		for (int i = 0; i < strRealTimes.Length; i++) {
			DateTime nowDate = System.DateTime.Now;
			// Empty groups, such as after a trailing semicolon, are skipped.
			if(String.IsNullOrEmpty( strRealTimes[i]))continue;
			string[] strRealTimeSplits = strRealTimes [i].Split (',');
			// A non-numeric day throws, and a group without a comma throws on the next line,
			// aborting the whole parse.
			int dayofWeek = Convert.ToInt32(strRealTimeSplits [0]);
			string strTimeSplits = strRealTimeSplits [1];
			IFormatProvider theCultureInfo=System.Globalization.CultureInfo.CurrentCulture;
			// Day 8 carries a full date, used as it is; a date already past drops that group.
			if (dayofWeek == 8){
				DateTime parsedDate;
				bool isDate= DateTime.TryParseExact(strTimeSplits, "yyyy-MM-dd H:mm:ss", theCultureInfo, DateTimeStyles.AdjustToUniversal, out parsedDate);
				if (isDate && parsedDate.CompareTo(nowDate) < 0){
					continue;
				}
				if (isDate){
					result.Add (parsedDate);
					continue;
				}
			}
			// DayOfWeek counts Sunday as 0, while input uses 7, so Sunday is moved to 7.
			int nowDayOfWeek = Convert.ToInt32(nowDate.DayOfWeek);
			if(nowDayOfWeek == 0 || nowDayOfWeek < dayofWeek){
				nowDayOfWeek = nowDayOfWeek + 7;
			}

			int interval = 0;
			// Days until the target. Wednesday (3) to Monday (1): 1+7-3 = 5. Monday (1) to Friday
			// (5): Monday becomes 8, so 5+7-8 = 4.
			if (nowDayOfWeek > dayofWeek) {
				interval = dayofWeek + 7 - nowDayOfWeek;
			} else {
				interval = dayofWeek - nowDayOfWeek;
			}
			DateTime parsedDate2;
			// A time that does not parse drops the group silently.
			bool isDate2= DateTime.TryParseExact(nowDate.ToString ("yyyy-MM-dd ")+strTimeSplits, "yyyy-MM-dd H:mm:ss", theCultureInfo, DateTimeStyles.AdjustToUniversal, out parsedDate2);
			if (isDate2) {
				// Same weekday but the time has already passed today, so use next week.
				if (parsedDate2.CompareTo (nowDate) < 0 && interval == 0) {
					interval += 7;
				}
				TimeSpan timeSpan = new TimeSpan (interval, 0, 0, 0);
				nowDate = nowDate.Add (timeSpan);
				// Overwrites nowDate with the target date joined to the requested time.
				isDate2= DateTime.TryParseExact(nowDate.ToString ("yyyy-MM-dd ")+strTimeSplits, "yyyy-MM-dd H:mm:ss", theCultureInfo, DateTimeStyles.AdjustToUniversal, out nowDate);
				if(isDate2){
					result.Add (nowDate);
				}
			}
		}
		return result;
	}
}
