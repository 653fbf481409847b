/*
 * Shows a round banner. ShowRound resets the label to transparent and plays that round's voice
 * clip. A coroutine then fades the label in while shrinking its effect offset, holds it for 0.5 s,
 * fades it out and deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class HUDGuildCopies : MonoBehaviour {
	public UILabel roundLabel;

	/// <summary>
	/// Indexed by the zero-based round, so only rounds 0 to 9 have a clip, while the label shows
	/// round+1.
	/// </summary>
	static string[] roundsound = new string[]{"Voice_Count_Round01","Voice_Count_Round02","Voice_Count_Round03","Voice_Count_Round04","Voice_Count_Round05","Voice_Count_Round06","Voice_Count_Round07","Voice_Count_Round08","Voice_Count_Round09","Voice_Count_Round10",};

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint( this );
	}
	
	IEnumerator IEShowRound()
	{
		Color color;
		do {
			color = roundLabel.color;
			color.a += Time.deltaTime;
			roundLabel.color = color;
			// The offset shrinks sharply as alpha rises: alpha 0.5 gives 1000*0.5^5, which is
			// 31.25.
			roundLabel.effectDistance = new Vector2(1000f*Mathf.Pow(1f-color.a,5f),0f);
			yield return null;
		}while(color.a<1f);
		roundLabel.color = Color.white;
		roundLabel.effectDistance = Vector2.zero;
		yield return new WaitForSeconds(0.5f);
		do {
			color = roundLabel.color;
			color.a -= Time.deltaTime*2f;
			roundLabel.color = color;
			yield return null;
		}while(color.a>0f);
		gameObject.SetActive(false);
	}
	
	public void ShowRound(int round)
	{
		gameObject.SetActive(true);
		// Restarts cleanly if a previous fade is still running.
		StopAllCoroutines();
		roundLabel.text = "Round" + (round + 1).ToString();
		Color color = roundLabel.color;
		color.a = 0f;
		roundLabel.color = color;
		Singleton<GameSoundManager>.Instance.PlaySoundVoice(roundsound[round], 0f);
		StartCoroutine(IEShowRound());
	}
}
