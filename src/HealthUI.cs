/*
 * Floating health bar for target: each late update writes the target's health rate into _Progress,
 * places the bar radius above the target, faces it to the main camera, and destroys the bar once
 * the target is gone. init must run first.
 */
using UnityEngine;

public class HealthUI : MonoBehaviour
{
	public Transform target;
	public float radius;

	private IHittable targetHittable;
	private Renderer renderer;
	private Material material;

	public void init ()
	{
		targetHittable = target.GetComponent<IHittable> ();
		renderer = GetComponent<Renderer> ();
		material = renderer.material;
	}

	void LateUpdate ()
	{
		if (target) {
			material.SetFloat ("_Progress", targetHittable.getHealthRate ());

			transform.position = target.position + target.up * radius * 0.5f + target.up * radius * 0.5f;
			transform.rotation = Camera.main.transform.rotation;

			// Hidden once it is more than 40 units deeper from the camera than the world origin
			// is.
			renderer.enabled = Camera.main.transform.InverseTransformPoint(transform.position).z < Camera.main.transform.InverseTransformPoint (Vector3.zero).z + 40f;

		} else {
			Destroy (gameObject);
		}
	}
}
