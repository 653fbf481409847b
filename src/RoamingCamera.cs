using UnityEngine;

/// <summary>
/// Free camera used while the main PC is dead; it glides to the transform it is sent to.
/// </summary>
public class RoamingCamera : MonoBehaviour
{
    public float speed = 5f;
    Transform target;
    Vector3 offset;

    public void MoveTo(Transform target)
    {
        this.target = target;
        offset = transform.position - target.position;
    }

    void LateUpdate()
    {
        if (target == null)
            return;
        transform.position = Vector3.Lerp(transform.position, target.position + offset, Time.deltaTime * speed);
    }
}
