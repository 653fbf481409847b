/*
 * Blocks repeat presses on a button. On each OnClick it turns off the BoxCollider and the input
 * components that are present, waits 0.3 seconds, then turns them back on.
 */
using UnityEngine;
using System.Collections;

public class DoubleClickPreventer : MonoBehaviour {

	void OnClick() {
		if(gameObject.activeSelf == false )
			return;
		else StartCoroutine(BtnDelayEnable(this.gameObject));
	}

	IEnumerator BtnDelayEnable(GameObject btn) {
		if (btn.activeSelf && btn != null) {
			if( btn.GetComponent<BoxCollider>() != null ) 
				btn.GetComponent<BoxCollider>().enabled = false;
			if( btn.GetComponent<UIKeyBinding>() != null ) 
				btn.GetComponent<UIKeyBinding>().enabled = false;
			if( btn.GetComponent<UIButtonMessage>() != null ) 
				btn.GetComponent<UIButtonMessage>().enabled = false;
			if( btn.GetComponent<UIButtonMessageEx>() != null ) 
				btn.GetComponent<UIButtonMessageEx>().enabled = false;
		}
		// WaitForSeconds uses scaled time, so while Time.timeScale is 0 the button stays disabled.
		yield return new WaitForSeconds(0.3f);
		// A destroyed GameObject compares equal to null, so this check skips re-enabling when the
		// button was destroyed during the wait.
		if (btn != null) {
			if( btn.GetComponent<BoxCollider>() != null ) 
				btn.GetComponent<BoxCollider>().enabled = true;
			if( btn.GetComponent<UIKeyBinding>() != null ) 
				btn.GetComponent<UIKeyBinding>().enabled = true;
			if( btn.GetComponent<UIButtonMessage>() != null ) 
				btn.GetComponent<UIButtonMessage>().enabled = true;
			if( btn.GetComponent<UIButtonMessageEx>() != null ) 
				btn.GetComponent<UIButtonMessageEx>().enabled = true;
		}
	}
	
	void OnDestroy()
	{
		// Stops a pending re-enable coroutine when the component goes away.
		StopAllCoroutines();
	}
}
