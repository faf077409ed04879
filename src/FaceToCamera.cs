/*
 * Each LateUpdate, copies the assigned camera's rotation, or Camera.main's when none is set, plus
 * a fixed Euler offset.
 */
using UnityEngine;

public class FaceToCamera : MonoBehaviour
{
	public Camera camera;
	public Vector3 rotation;

	void LateUpdate ()
	{
		Camera c = camera;
		if (c == null) {
			c = Camera.main;
		}
		transform.rotation = c.transform.rotation * Quaternion.Euler (rotation);
	}
}
