/*
 * Satisfies the local-notification interface for iOS with empty methods, so every call does
 * nothing and Exsits always reports true.
 */
using UnityEngine;

public class IOSLocalPushNotification : LocalNotificationManager.ILocalPushNotification
{
	public void Initialize() {
	}
	
	//建立推播
	public void RegisterNotification(LocalNotificationManager.NotificationInfo info) {
		
	}
	
	//取消指定ID推播
	public void CancelNotification(int id) {
	}
	
	//取消全部推播
	public void CancelAllNotification() {
	}
	
	//顯示角標上數值
	public void SetBadgeNumber (int id, int count, float delay) {
	}
	
	//移除所有角標
	public void RemoveBadge() {
	}
	
	//取消指定ID角標
	public void CancelBadge(int id) {
	}
	
	public bool Exsits(int id) {
		// Returning true makes the manager call the empty CancelNotification before each register.
		return true;
	}
}
