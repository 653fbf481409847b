/*
 * Switches a character between animation and a physics ragdoll by building and tearing down
 * Rigidbody, joint and collider state on its bones, with one entry per part GameObject.
 * _InitRagdollComponents records every Rigidbody under the object once and finds the hips, head
 * and feet. It then strips the physics so the character starts out animated. StartRagdoll rebuilds
 * the physics and pushes each part. In RagdollBlendToAnimation, LateUpdate moves and turns the
 * root to match the fallen body and eases each part back toward its pose until it returns to
 * Animation, while CleanRagdollComponents, also run on disable, removes the physics again.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReRagdoll : MonoBehaviour {
	public enum RegagdollState
	{
		Animation,
		Ragdoll,
		RagdollBlendToAnimation,
		
		COUNT
	};
	private RegagdollState m_State;
	public Transform m_LeftFoot;
	public Transform m_RightFoot;
	public Transform m_Head;
	public Transform m_Hips;
	public float m_BlendTime = 0.5f;

	private float m_CurBlendTime;

	private Vector3 m_FeetPos;
	private Vector3 m_HeadPos;
	private Vector3 m_HipsPos;
	/// <summary>
	/// Every loop reads Keys[i] together with Values[i], so the code relies on both lists keeping
	/// the same order.
	/// </summary>
	private MExtensions.MDictionary<GameObject, RagdollComponent> m_RagdollPart = new MExtensions.MDictionary<GameObject, RagdollComponent>();
	public bool IsBlending()
	{
		return m_CurBlendTime >= m_BlendTime;
	}
	void LateUpdate()
	{
		if (m_State == RegagdollState.RagdollBlendToAnimation)
		{			
			_Blend_Ragdoll_Animation();							
		}									
	}
	
	/// <summary>
	/// Registers the bone named Hips as a part, then any LeftUpLeg, RightUpLeg, LeftArm and
	/// RightArm bones with the hips passed as their second argument; nothing is added when no Hips
	/// bone exists.
	/// </summary>
	void _AddRagdollComponents()
	{
		m_RagdollPart.Clear();
		
		var bones = GetComponentsInChildren<Transform>();
		Transform hip = null;
		for (int i = 0; i < bones.Length; ++i )
		{
			if (bones[i].name == "Hips")
			{
				hip = bones[i]; break;
			}
		}
		if (hip == null) return;
		
		RagdollComponent ragdoll = new RagdollComponent();
		ragdoll.AddValue(hip.gameObject, null, true);
		m_RagdollPart.Add(hip.gameObject, ref ragdoll);
		
		for (int i = 0; i < bones.Length; ++i)
		{
			var boneName = bones[i].name;
			if (boneName == "LeftUpLeg" || boneName == "RightUpLeg" || boneName == "LeftArm" || boneName == "RightArm")
			{
				ragdoll = new RagdollComponent();
				ragdoll.AddValue(bones[i].gameObject, hip.gameObject, false);
				m_RagdollPart.Add(bones[i].gameObject, ref ragdoll);
			}
		}
	}

	public void _InitRagdollComponents()
	{
		// Parts are gathered only when the list is empty, so later calls skip straight to the
		// cleanup and bones added afterwards are not picked up.
		if (m_RagdollPart.Count == 0)
		{
			Rigidbody[] ragdolls = transform.GetComponentsInChildren<Rigidbody>(true);	// 添加可以获取到不活跃物体的参数：true
			foreach (Rigidbody ragdoll in ragdolls)
			{
				RagdollComponent ragdollParts = new RagdollComponent();
				ragdollParts.SetValue(ragdoll.gameObject); 
				// A key that is already present is logged and skipped, so the first entry stays.
				if (!m_RagdollPart.ContainsKey(ragdoll.gameObject))
				{
					m_RagdollPart.Add(ragdoll.gameObject, ref ragdollParts);
				}
				else
				{
					DebugFight.LogError("<_InitRagdollComponents> m_RagdollPart: " + ragdoll.gameObject.name + " already exist on " + transform.name);
				}
			}

			_InitPartsTrans();
		}
		// Runs on every call, leaving the physics stripped, the hierarchy and T pose reset and the
		// state set to Animation.
		CleanRagdollComponents();
	}

	void _InitPartsTrans()
	{
		Transform[] transs = transform.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < transs.Length; i++)
		{
			string name = null;
			// Fills only references left empty in the inspector, and the first transform with each
			// name wins; the name is read at most once per transform and cached, and continue
			// keeps one transform from filling two slots.
			if (m_Hips == null && (name = transs[i].name) == "Hips")
			{
				m_Hips = transs[i];
				continue;
			}
			if (m_Head == null && (name ?? (name = transs[i].name)) == "Head")
			{
				m_Head = transs[i];
				continue;
			}
			if (m_LeftFoot == null && (name ?? (name = transs[i].name)) == "LeftFoot")
			{
				m_LeftFoot = transs[i];
				continue;
			}
			if (m_RightFoot == null && (name ?? (name = transs[i].name)) == "RightFoot")
			{
				m_RightFoot = transs[i];
				continue;
			}
		}
	}
	
	void _Blend_Ragdoll_Animation()
	{
		// t falls linearly from 1 to 0: with m_BlendTime 0.5, t is 0.5 after 0.25 s and stays 0
		// from 0.5 s on.
		m_CurBlendTime += Time.deltaTime;
		float t = 1.0f - (m_CurBlendTime / m_BlendTime);
		t = Mathf.Clamp01(t);

		// fix pos
		var deltaPos = m_HipsPos - m_Hips.position;
		// Shifts the root by the gap between the stored hips position and the current hips, so the
		// hips land on the stored position.
		var targetPos = transform.position + deltaPos;
		RaycastHit[] all = Physics.RaycastAll(new Ray(targetPos, Vector3.down));
		// Height starts at 0 and takes the highest downward ray hit on a collider outside this
		// character, so the root never ends below y 0 and the character's own colliders are
		// ignored.
		targetPos.y = 0;
		foreach (var hit in all)
		{
			if( !hit.transform.IsChildOf(transform) )
				targetPos.y = Mathf.Max(targetPos.y, hit.point.y);
		}
		transform.position = targetPos;
		
		// fix direction
		var deltaDir = m_HeadPos - m_FeetPos;
		// Height is zeroed on both directions, so the root turns only about the vertical axis
		// until its feet-midpoint-to-head direction matches the stored feet-to-head one.
		deltaDir.y = 0;
		var midFootPos = (m_LeftFoot.position + m_RightFoot.position) * 0.5f;
		var curDir = m_Head.position - midFootPos;
		curDir.y = 0;
		transform.rotation *= Quaternion.FromToRotation(curDir.normalized, deltaDir.normalized);
		
		// blend				
		List<GameObject> keys = m_RagdollPart.Keys;			
		int count = keys.Count;
		for (int i = 0; i < count; ++i )
		{
			var go = keys[i];
			// Only the hips get a position blend; every part, the hips included, gets a rotation
			// blend.
			if (go.transform == m_Hips)
			{
				m_RagdollPart.Values[i].BlendPos(go, t);
			}
			
			m_RagdollPart.Values[i].BlendRot(go, t);																								
		}
		
		// Because t is clamped, it reaches exactly 0 once m_CurBlendTime passes m_BlendTime, and
		// leaving this state stops LateUpdate's blending.
		if (t == 0)
		{
			m_State = RegagdollState.Animation;
		}
	}

	/// <summary>
	/// mode is cast straight to ForceMode, so it must hold one of that enum's values.
	/// </summary>
	public void StartRagdoll(Vector3 force, int mode)
	{
		_ResetRagdoll();

		List<GameObject> keys = m_RagdollPart.Keys;			
		int count = keys.Count;

		float pitch = Random.Range(1.2f, 2.0f);
		for (int i = 0; i < count; ++i )
		{
			var rigidbody = m_RagdollPart.Values[i].rigidbody;
			var f = force;
			// Example: mass 2 and force (1, 0, 3) give factor 10 and (10, 0, 30); with pitch 1.5
			// the y becomes 15 whatever force.y was, and then x and z each flip sign with even
			// odds.
			var factor = rigidbody.mass * 5.0f;
			f *= factor;
			f.y = factor * pitch;
			if (Random.value > 0.5f)
				f.x = -f.x;
			if (Random.value > 0.5f)
				f.z = -f.z;
			m_RagdollPart.Values[i].rigidbody.AddForce(f, (ForceMode)mode);										
		}							

		m_State = RegagdollState.Ragdoll;
	}

	public void CleanRagdollComponents()
	{
		_CleanRagdollComponents(true);
		m_State = RegagdollState.Animation;
	}

	void _CleanRagdollComponents(bool bResetTrans = false)
	{
		List<GameObject> keys = m_RagdollPart.Keys;			
		int count = keys.Count;

		// Joints are unhooked and destroyed in a pass of their own before any Rigidbody is
		// destroyed, because a CharacterJoint depends on a Rigidbody.
		for (int i = 0; i < count; ++i )
		{
			GameObject go = keys[i];
			if (go)
			{
				var charjoint = m_RagdollPart.Values[i].charjoint;
				if (charjoint)
				{
					charjoint.connectedBody = null;
					Destroy(charjoint);
				}				
			}
        }

		for (int i = 0; i < count; ++i )
		{
			GameObject go = keys[i];			
			if (go)
			{
				var rigidbody = m_RagdollPart.Values[i].rigidbody;
				if (rigidbody)
				{					
					Destroy(rigidbody);
				}
                
				var collider = m_RagdollPart[go].collider;
				if (collider)
				{
					collider.enabled = false;
				}
								

				// The hierarchy and T pose are reset only when this is true, as
				// CleanRagdollComponents passes it.
				if (bResetTrans)
				{
					m_RagdollPart[go].ResetHierarchy(go);
					m_RagdollPart[go].ResetTPose(go);											
				}															
			}
		}
	}

	void _ResetRagdoll()
	{
		// Physics is rebuilt only when the state is not already Ragdoll, so a second StartRagdoll
		// during a fall just adds another push to the existing bodies.
		if (m_State != RegagdollState.Ragdoll)
		{
			_ResetTPose();
			_ResetRigidBody();
			_ResetCharJoint();
			_ResetCollider();
			_ResetTransform();
		}
	}
	
	void _ResetHierarchy()
	{
		List<GameObject> keys = m_RagdollPart.Keys;			
		int count = keys.Count;
		
		for (int i = 0; i < count; ++i )
		{			
			m_RagdollPart.Values[i].ResetHierarchy(keys[i]);									
		}

	}


	void _ResetTPose()
	{
		List<GameObject> keys = m_RagdollPart.Keys;			
		int count = keys.Count;
		
		for (int i = 0; i < count; ++i )
		{			
			m_RagdollPart.Values[i].ResetTPose(keys[i]);			
		}		
	}	

	void _ResetTransform()
	{
		List<GameObject> keys = m_RagdollPart.Keys;			
		int count = keys.Count;
		
		for (int i = 0; i < count; ++i)
		{	
			m_RagdollPart.Values[i].ResetTransform(keys[i]);			
		}
	}	

	void _ResetRigidBody()
	{
		List<GameObject> keys = m_RagdollPart.Keys;			
		int count = keys.Count;
		
		for (int i = 0; i < count; ++i )
		{			
			m_RagdollPart.Values[i].ResetRigidBody(keys[i]);									
		}
	}
	
	void _ResetCharJoint()
	{
		List<GameObject> keys = m_RagdollPart.Keys;			
		int count = keys.Count;	
		
		for (int i = 0; i < count; ++i )
		{			
			m_RagdollPart.Values[i].ResetCharJoint(keys[i]);						
		}
	}

	void _ResetCollider()
	{
		List<GameObject> keys = m_RagdollPart.Keys;			
		int count = keys.Count;
		
		for (int i = 0; i < count; ++i )
		{
			var collider = m_RagdollPart.Values[i].collider;
			if (collider)
			{
				collider.enabled = true;
			}
		}
	}

	public int RagdollPartCount { get {return m_RagdollPart.Count;} }

	void OnDisable()
	{		
		// Removing the physics on disable leaves the bones reset and animated if the object is
		// enabled again.
		CleanRagdollComponents();	
	}
}
