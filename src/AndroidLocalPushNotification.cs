/*
 * Implements the local-notification interface on Android. Each call builds a fresh Java object and
 * invokes a method on it by name: one class handles scheduled notifications and the other handles
 * launcher badges. Nothing carries over between calls except the two class-name constants. Each
 * bridge call that can fail is wrapped so a UnityException is logged instead of reaching the
 * caller.
 */
using System;
using UnityEngine;

public class AndroidLocalPushNotification : LocalNotificationManager.ILocalPushNotification
{
	private static readonly string mClassName = "com.QualeZa.UnityPlugin.LocalPushNotification.Sender";
	private static readonly string mBadgeClassName = "me.leolin.shortcutbadger.BadgeHandler";
	
	public void Initialize() {
	}
	
	//建立推播
	public void RegisterNotification(LocalNotificationManager.NotificationInfo info) {
		try{
			AndroidJavaObject sender = new AndroidJavaObject(mClassName);
			sender.Call("SetText", info.content);
			// The long seconds value is narrowed to int before it crosses to Java, so values
			// outside int range wrap in the default unchecked context.
			sender.Call("SetTimer", (int)info.time);
			sender.Call("Send", info.id);
		} catch (UnityException e) {
			Debug.LogException(e);
		}
	}
	
	//取消指定ID推播
	public void CancelNotification(int id) {
		try{
			AndroidJavaObject sender = new AndroidJavaObject(mClassName);
			sender.Call("Cancel", id);
		} catch (UnityException e) {
			Debug.LogException(e);
		}
	}
	
	//取消全部推播
	public void CancelAllNotification() {
		// No native call is made here, so pending notifications stay scheduled.
		Debug.Log("Android can not cancel All");
	}
	
	//顯示角標上數值
	public void SetBadgeNumber (int id, int count, float delay) {
		try{
			AndroidJavaObject handler = new AndroidJavaObject(mBadgeClassName);
			// Convert.ToInt32 rounds the delay to the nearest whole number, with ties going to
			// even: 2.6 becomes 3 and 2.5 becomes 2.
			handler.Call("SetupBadge", new object[]{ id, count, Convert.ToInt32(delay)});
		} catch (UnityException e) {
			Debug.LogException(e);
		}
	}
	
	//移除所有角標
	public void RemoveBadge() {
		try{
			AndroidJavaObject handler = new AndroidJavaObject(mBadgeClassName);
			handler.Call("RemoveBadge");
		} catch (UnityException e) {
			Debug.LogException(e);
		}
	}
	
	//取消指定ID角標
	public void CancelBadge(int id) {
		try{
			AndroidJavaObject handler = new AndroidJavaObject(mBadgeClassName);
			handler.Call("CancelBadge", id);
		} catch (UnityException e) {
			Debug.LogException(e);
		}
	}
	
	//Android不支援查詢
	public bool Exsits(int id) {
		// Always reports true, so the manager cancels an id before registering it again.
		return true;
	}
}
