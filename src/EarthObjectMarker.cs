/*
 * Each LateUpdate, places this object on the target plus an offset. Its up points outward from the
 * origin through the target, and its forward is the inward direction turned 90 degrees about the
 * camera's right axis.
 */
using UnityEngine;

public class EarthObjectMarker : MonoBehaviour
{
	public Transform target;

	public Vector3 relativeOffset;

	void LateUpdate ()
	{
		if (target) {
			transform.rotation = Quaternion.LookRotation (Quaternion.AngleAxis (90, Camera.main.transform.right) * -target.position.normalized, target.position.normalized);
			transform.position = target.position + transform.rotation * relativeOffset;
		}
	}
}
