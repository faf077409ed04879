/*
 * Writes the angle between world up and a camera-rotated direction into the shared material's
 * _Pointer, scaled to 0–1; 90 degrees gives 0.5.
 */
using UnityEngine;

public class SkyPaint : MonoBehaviour {
	public Vector3 rotation;

	private void LateUpdate() {
		Vector3 direction = Camera.main.transform.rotation * Quaternion.Euler(rotation) * Vector3.up;
		GetComponent<Renderer>().sharedMaterial.SetFloat("_Pointer", Vector3.Angle(Vector3.up, direction) / 180);
	}
}
