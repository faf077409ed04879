/*
 * Keeps this object pinned to a fixed viewport fraction of a camera, even in the editor, on either
 * axis or both. It falls back to the main camera and does nothing when there is no camera.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraArcher : MonoBehaviour {

	public Camera camera;
	public bool horizontal;
	public float horizontalValue;
	public bool vertical;
	public float verticalValue;
	
	// Update is called once per frame
	void Update () {

		Camera c = camera;
		if (c == null)
						c = Camera.main;
		if (c == null)
			return;

		Vector3 screenPoint = c.WorldToViewportPoint (transform.position);

		// Keeps the object's current depth from the camera and moves only across the view:
		// horizontalValue 0.5 puts it at the horizontal centre, and 1 puts it at the right edge.
		Vector3 targetPosition = c.ViewportToWorldPoint (new Vector3(horizontalValue,verticalValue,screenPoint.z));

		if(!horizontal)
						targetPosition.x = transform.position.x;

		if(!vertical)
						targetPosition.y = transform.position.y;
	
		transform.position = targetPosition;
	}

	void OnDrawGizmos()
	{
		// Draws a 2-unit cross along each world axis through the object so it can be found in the
		// Scene view.
		Gizmos.DrawLine(transform.position + new Vector3(1,0,0),transform.position - new Vector3(1,0,0));
		Gizmos.DrawLine(transform.position + new Vector3(0,1,0),transform.position - new Vector3(0,1,0));
		Gizmos.DrawLine(transform.position + new Vector3(0,0,1),transform.position - new Vector3(0,0,1));
	}
}
