/*
 * Schedules local notifications and badge counts through a lazily chosen implementation that is
 * then cached for the rest of the run. Pushing an id first asks Exsits and cancels it if reported,
 * so a repeated id replaces the earlier one. Initialize stores the full id list that
 * CancelAllNotifications later walks.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static facade that picks one implementation on first use. Android gets the native sender; every
/// other platform gets a dummy that only prints what would be scheduled.
/// </summary>
public class LocalNotificationManager
{
	//推播類型
	public enum NotificationType {
		None,
		Notify,
		Badge,
		All,
	};
	
	public class NotificationInfo {
		/// <summary>
		/// -1 marks an id that was never set; nothing here rejects it.
		/// </summary>
		public int id = -1;
		/// <summary>
		/// Android narrows this to int before scheduling.
		/// </summary>
		public long time = 0;	//單位秒
		public string content = string.Empty;
		public string action = string.Empty;
	};

	public interface ILocalPushNotification {
		void Initialize();

		void RegisterNotification(NotificationInfo info);
		void CancelNotification(int id);
		void CancelAllNotification();

		void SetBadgeNumber (int id, int count, float delay);
		void RemoveBadge ();
		void CancelBadge(int id);

		bool Exsits(int id);
	} 
	
	private class DummyPushNotification : ILocalPushNotification {
		public void Initialize() {
		}
		
		public void RegisterNotification(NotificationInfo info) {
			Debug.Log(string.Format("Notification {0} in {1} s: {2}", info.id, info.time, info.content));
		}
		
		public void CancelNotification(int id) {
		}
		
		public void CancelAllNotification() {
		}
		
		public void SetBadgeNumber (int id, int count, float delay) {
			// {2:0} prints the delay without decimals, so 4.2 shows as 4.
			Debug.Log(string.Format("Badge {0} set to {1} in {2:0} s", id, count, delay));
		}
		
		public void RemoveBadge() {
		}
		
		public void CancelBadge(int id) {
		}
		
		public bool Exsits(int id) {
			return true;
		}
	}
	
	private static ILocalPushNotification m_Implement;

	/// <summary>
	/// Starts empty, so CancelAllNotifications does nothing until Initialize supplies ids.
	/// </summary>
	private static List<int> s_AllNotificationIDs = new List<int>(0);
	
	static ILocalPushNotification Implement {
		get {
			if (m_Implement == null) {
				switch (Application.platform) {
				case RuntimePlatform.Android:
					m_Implement = new AndroidLocalPushNotification();
					break;
				
				default :
					m_Implement = new DummyPushNotification();
					break;
				}
			}
			return m_Implement;
		}
	}
	
	//初始化
	public static void Initialize(List<int> allNotificationIDs) {
		// A null list becomes empty; the given list is kept by reference, so later changes to it
		// by the caller change what CancelAllNotifications cancels.
		s_AllNotificationIDs = allNotificationIDs ?? new List<int>(0);
		Implement.Initialize();
	}
	
	//建立推播
	public static void PushNotification(NotificationInfo info) {
		// Every Exsits shown returns true, so each push cancels the id before registering it.
		if (Implement.Exsits(info.id)) {
			Implement.CancelNotification(info.id);
		}
		Implement.RegisterNotification(info);
	}
	
	//建立推播
	public static void PushNotificationList(List<NotificationInfo> infoList) {
		// A null infoList throws NullReferenceException before anything is sent.
		foreach (var info in infoList) {
			if (Implement.Exsits(info.id)) {
				Implement.CancelNotification(info.id);
			}
			Implement.RegisterNotification(info);
		}
	}
	
	//取消推播清單
	public static void CancelNotificationList(List<int> idList) {
		// Unlike CancelNotification, this skips the Exsits check and cancels each id directly.
		for(int index = 0; index < idList.Count; index++) {
			Implement.CancelNotification(idList[index]);
		}
	}
	
	//取消推播
	public static void CancelNotification(int id) {
		if (Implement.Exsits(id)) {
			Implement.CancelNotification(id);
		}
	}
	
	//建立Badge數字
	public static void SetupBadgeNumber(int id, int count, float delayTime) {
		Implement.SetBadgeNumber(id, count, delayTime);
	}
	
	//移除所有Badge
	public static void RemoveBadgeNumber() {
		Implement.RemoveBadge();
	}
	
	//取消全部推播
	public static void CancelAllNotifications() {
		// Cancels only the ids given to Initialize; the implementation's CancelAllNotification is
		// not used. Before Initialize there is none to cancel.
		for(int index = 0; index < s_AllNotificationIDs.Count; index++) {
			// Cancels each stored id one at a time.
			Implement.CancelNotification(s_AllNotificationIDs[index]);
		}
	}
}
