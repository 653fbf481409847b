/*
 * Stops a falling Rigidbody at ground level: at or below y 0 it turns off gravity, zeroes velocity
 * and lifts the object to 0.1.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class RigidFly : MonoBehaviour {

	void LateUpdate () 
	{
		if (transform.position.y <= 0)
		{
			rigidbody.useGravity = false;
			rigidbody.velocity = Vector3.zero;
			transform.position = new Vector3(transform.position.x, 0.1f, transform.position.z);
		}
	}
}
