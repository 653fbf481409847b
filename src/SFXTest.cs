/*
 * Test harness that replays a character pose and spawns an effect prefab at a chosen point in it,
 * optionally freezing time at a set pose time. Update restarts the pose when needed, spawns the
 * effect once WaitTime is reached, and compares the previous and current pose time to detect the
 * frame that crosses PauseTime.
 */
using UnityEngine;

public class SFXTest : MonoBehaviour
{
	public GameObject Character = null;
	public GameObject SFX = null;
	public string Pose = string.Empty;
	public float WaitTime = 0;
	public bool Loop = true;
	private bool bPlaySFX = false;
	private float PrePoseTime = 0;
	
	private bool PrePause = false;
	public bool Pause = false;
	public float PauseTime = 0;
	
	private AnimationState PoseState = null;
	
	// Use this for initialization
	void Start () 
	{
		if (Pose != string.Empty) 
		{
			Character.animation.wrapMode = WrapMode.Loop;
			Character.animation.CrossFade(Pose);
		}
		PrePause = Pause;
		
		ParticleSystem[] paticles = SFX.GetComponentsInChildren<ParticleSystem>(true);
		foreach (ParticleSystem p in paticles) 
		{
			// Every particle system under the prefab starts on instantiation, so each spawned copy
			// plays at once.
			p.playOnAwake = true;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if (Character == null || SFX == null || Pose == string.Empty || Character.animation[Pose] == null || Loop == false)
			return;
		
		// repeat
		if (PoseState == null) 
		{
			Character.animation.Stop ();
			PoseState = Character.animation.CrossFadeQueued (Pose, 0, QueueMode.PlayNow);
			PoseState.wrapMode = WrapMode.Once;
			bPlaySFX = false;
			
			// Starting at -1 lets a PauseTime of 0 count as crossed on the first frame.
			PrePoseTime = -1;
		}

		if (PoseState) 
		{
			if (PoseState.time >= WaitTime && bPlaySFX == false) 
			{
				_BindSFX();
				bPlaySFX = true;
			}
			
			// pause
			if (PrePause != Pause) 
			{
				// 到了需要暫停播放點
				if (PrePoseTime <= PauseTime && PoseState.time >= PauseTime) 
				{
					// A pause takes hold only on the frame where playback passes PauseTime, while
					// unpausing below applies at once.
					Time.timeScale = Pause ? 0 : 1;
					PrePause = Pause;
				}
				
				// 取消暫停時，立即恢復
				if (!Pause) 
				{
					Time.timeScale = Pause ? 0 : 1;
					PrePause = Pause;
				}
			}
				
			PrePoseTime = PoseState.time;
		}
	}

	void _BindSFX()
	{
		GameObject sfx = (GameObject)Object.Instantiate (SFX);
		if (sfx) 
		{
			// Each copy is destroyed after one pose length and follows the character root.
			Object.Destroy (sfx, PoseState.length);

			Transform BindPointW = null;
			BindPointW = Character.transform;

			sfx.transform.forward = Character.transform.forward;
			sfx.transform.position = BindPointW.position;
			sfx.transform.parent = BindPointW;
		}
	}

	/// <summary>
	/// Depth-first search returning the first descendant with that name, or null.
	/// </summary>
	Transform _FindSubTransform(Transform transf, string name)
	{
		foreach (Transform child in transf) 
		{
			if(child.gameObject.name == name)
			{
				return child;
			}
			
			Transform sub = _FindSubTransform(child, name);
			if(sub)
			{
				return sub;
			}
		}
		return null;
	}
}
