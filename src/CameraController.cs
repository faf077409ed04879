/*
 * Drags on the globe add their pointers to touchList, and drag end removes them. Each frame,
 * Update turns these pointers into a rotation added to positionOrientation. In axis-based control,
 * one pointer pitches and yaws if its press hit the BG layer, and rolls otherwise; two pointers
 * twist; with none, the last drag coasts and slows. In point-based control, screen points are
 * projected to world points, and the camera turns by the arc between a pointer's current and
 * previous projection. Shake is added on top and decays, and the roll sound follows the turning
 * speed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Orbits the camera around the globe at the world origin. All input builds up in
/// positionOrientation, which is applied to the starting position and rotation each frame, so the
/// camera stays on its orbit.
/// </summary>
public class CameraController : MonoBehaviour
{
	//設定camera之初始座標
	private Vector3 originalPosition;
	/// <summary>
	/// Rotation built up from all input. Update rebuilds the position and rotation from it and the
	/// Awake values, never stepping from the current transform.
	/// </summary>
	private Quaternion positionOrientation;
	private Quaternion originalRotation;
	public float dragSpeed = 1f;


	private Vector3 dragVelocity;
	private float dragTime;
	private Camera camera;
	public Vector3 shake;

	public AudioSource rollSound;
	/// <summary>
	/// Pointers now dragging, in the order their drags began; entries 0 and 1 are the two pointers
	/// of a twist.
	/// </summary>
	List<PointerEventData> touchList = new List<PointerEventData> ();

	// Use this for initialization
	void Awake ()
	{

		originalPosition = GetComponent<Camera> ().transform.position;
		positionOrientation = Quaternion.identity;
		originalRotation = GetComponent<Camera> ().transform.rotation;
		// The sound is enabled only if sound volume is above zero at Awake. It starts silent, and
		// Update sets its volume.
		rollSound.enabled = MusicSoundController.soundVolume > 0;
		rollSound.volume = 0f;
	}

	public void onEarthDragStart (BaseEventData baseEvent)
	{
		PointerEventData p = baseEvent as PointerEventData;


		touchList.Add (p);
		if (Time.timeScale == 0) {
			return;
		}
	}

	/// <summary>
	/// Every drag event zeroes the coasting velocity, so on release only the last delta, read in
	/// onEarthDragEnd, sets the fling.
	/// </summary>
	public void onEarthDrag (BaseEventData baseEvent)
	{
		dragTime = Time.realtimeSinceStartup;
		dragVelocity = Vector2.zero;
	}

	public void onEarthDragEnd (BaseEventData baseEvent)
	{


		PointerEventData p = baseEvent as PointerEventData;
		// The pointer is removed before the pause check, so a drag that ends while paused still
		// leaves the list.
		touchList.Remove (p);
		if (Time.timeScale == 0) {
			return;
		}


		if (MainData.controlType == MainData.ControlType.AxisBased) {
			RaycastHit hit;
			if (Physics.Raycast (GetComponent<Camera> ().ScreenPointToRay (p.pressPosition), out hit, 9999f, 1 << LayerMask.NameToLayer ("BG"))) {

				// Pixel delta becomes degrees per second. For example, 20 px on a 1000 px wide
				// screen, with dragSpeed 1 and deltaTime 0.02, gives 20/1000/0.02 = 1. Update
				// multiplies this by deltaTime back to 0.02 degrees per frame, the same step the
				// live drag made.
				dragVelocity = new Vector3 (p.delta.x / Screen.width * dragSpeed, p.delta.y / Screen.width * dragSpeed) / Time.deltaTime;

			} else {
				// A press off the BG layer flings around z, matching the roll that the one-pointer
				// drag applies in that case.
				dragVelocity = new Vector3 (0, 0, -p.delta.x / Screen.width * dragSpeed / Time.deltaTime);
			}
		}
	}

	/// <summary>
	/// Gives the distance from the point to the line; direction must be unit length. The part of
	/// the offset along the line is removed. For example, origin 0, direction (1,0,0) and point
	/// (3,4,0) give offset (-3,-4,0), dot -3, remainder (0,-4,0), distance 4.
	/// </summary>
	public static float GetDistPointToLine (Vector3 origin, Vector3 direction, Vector3 point)
	{
		Vector3 pointOffset = origin - point;
		Vector3 dist = pointOffset - Vector3.Dot (pointOffset, direction) * direction;
		return dist.magnitude;
	}

	void OnDrawGizmosSelected ()
	{
		// 4624 is 68 squared. The camera must be at least 68 units from the origin, or Sqrt and
		// Asin return NaN. The same h and ha are used in pointBasedGetPosition.
		float h = Mathf.Sqrt (transform.position.magnitude * transform.position.magnitude - 4624f);
		float ha = Mathf.Asin (68f / transform.position.magnitude) / Mathf.PI * 180 - Vector3.Angle (transform.forward, -transform.position);
		Gizmos.DrawWireSphere (transform.position +
		                       (transform.rotation * Quaternion.Euler (-ha, 0, 0) * Vector3.forward) * h, 2f);

		Ray ray = GetComponent<Camera> ().ViewportPointToRay (new Vector3 (0.5f, 0.75f, 0f));

		Quaternion originalRotation = transform.rotation;
		transform.rotation = transform.rotation * Quaternion.Euler (-ha, 0, 0);
		Vector3 localpos = transform.InverseTransformDirection (ray.direction);
		Gizmos.DrawWireSphere (ray.origin + transform.TransformDirection (localpos / localpos.z * h), 2f);
		transform.rotation = originalRotation;

		if (MainData.controlType == MainData.ControlType.PointBased) {
			if (touchList.Count == 1) {

				PointerEventData p = touchList [0];
				Vector3 pos1 = Vector3.zero;
				Vector3 pos2 = Vector3.zero;

				RaycastHit hit;
				Ray ray1 = GetComponent<Camera> ().ScreenPointToRay (p.position);
				if (Physics.Raycast (ray1, out hit, 9999f, 1 << LayerMask.NameToLayer ("BG"))) {

					pos1 = hit.point;
				} else {
					float h1 = Mathf.Sqrt (transform.position.magnitude * transform.position.magnitude - 4624f);
					float ha1 = Mathf.Asin (68f / transform.position.magnitude) / Mathf.PI * 180 - Vector3.Angle (transform.forward, -transform.position);
					Quaternion o1 = transform.rotation;
					transform.rotation = transform.rotation * Quaternion.Euler (-ha1, 0, 0);
					Vector3 lp1 = transform.InverseTransformDirection (ray1.direction);
					pos1 = ray1.origin + transform.TransformDirection (lp1 / lp1.z * h1);
					transform.rotation = o1;
				}


				Ray ray2 = GetComponent<Camera> ().ScreenPointToRay (p.position - p.delta);
				if (Physics.Raycast (ray2, out hit, 9999f, 1 << LayerMask.NameToLayer ("BG"))) {

					pos2 = hit.point;
				} else {
					float h2 = Mathf.Sqrt (transform.position.magnitude * transform.position.magnitude - 4624f);
					float ha2 = Mathf.Asin (68f / transform.position.magnitude) / Mathf.PI * 180 - Vector3.Angle (transform.forward, -transform.position);
					Quaternion o2 = transform.rotation;
					transform.rotation = transform.rotation * Quaternion.Euler (-ha2, 0, 0);
					Vector3 lp = transform.InverseTransformDirection (ray2.direction);
					pos2 = ray2.origin + transform.TransformDirection (lp / lp.z * h2);
					transform.rotation = o2;
				}
				Gizmos.DrawWireSphere (pos1, 1f);
				Gizmos.DrawWireSphere (pos2, 1f);
			}
		}
	}

	private Quaternion rotateVelocity = Quaternion.identity;

	public float volumeMultiply = 1f;
	void Update ()
	{
		// While paused, all pointers are dropped, so a drag does not carry stale events across a
		// pause.
		if (Time.timeScale == 0) {
			touchList.Clear ();
			return;
		}
		Quaternion lastRotate = transform.rotation;
		if (MainData.controlType == MainData.ControlType.AxisBased) {
		
			if (touchList.Count == 1) {
				PointerEventData p = touchList [0];
				RaycastHit hit;
				Quaternion touchRotation = Quaternion.identity;
				if (Physics.Raycast (GetComponent<Camera> ().ScreenPointToRay (p.pressPosition), out hit, 9999f, 1 << LayerMask.NameToLayer ("BG"))) {

					touchRotation = Quaternion.Euler (p.delta.y / Screen.width * dragSpeed,
			                                         p.delta.x / Screen.width * dragSpeed,
			                                         0);
				} else {
					touchRotation = Quaternion.Euler (0,
			                                         0,
			                                         -p.delta.x / Screen.width * dragSpeed);
				}
				// Post-multiplying applies the drag rotation in the camera's current frame,
				// relative to the present view.
				positionOrientation = positionOrientation * touchRotation;
				transform.position = positionOrientation * originalPosition;
				transform.rotation = positionOrientation * originalRotation * Quaternion.Euler(shake);
			} else if (touchList.Count == 2) {
				PointerEventData p1 = touchList [0];
				PointerEventData p2 = touchList [1];
				

				Vector3 p1p = p1.position;
				Vector3 p1pd = p1.position - p1.delta;
				Vector3 p2p = p2.position;
				Vector3 p2pd = p2.position - p2.delta;
				// This is the angle the line between the two pointers turned this frame.
				// eulerAngles.z lies in 0 to 360, so it is folded into a signed value: 350 becomes
				// -10.
				float angle = Quaternion.FromToRotation (p1pd - p2pd, p1p - p2p).eulerAngles.z;
				if (angle > 180) {
					angle -= 360;
				}
				if (angle < -180) {
					angle += 360;
				}
				// The twist axis is built in world space from the camera rotation tilted 45
				// degrees about x, so this rotation is pre-multiplied below.
				Quaternion touchRotation = Quaternion.AngleAxis (-angle, transform.rotation * Quaternion.Euler (45f, 0f, 0f) * Vector3.forward);

				positionOrientation = touchRotation * positionOrientation;
				transform.position = positionOrientation * originalPosition;
				transform.rotation = positionOrientation * originalRotation * Quaternion.Euler(shake);
			} else {
				Quaternion touchRotation = Quaternion.Euler (dragVelocity.y * Time.deltaTime, 
			                                             dragVelocity.x * Time.deltaTime,
			                                             dragVelocity.z * Time.deltaTime);
				positionOrientation = positionOrientation * touchRotation;
				transform.position = positionOrientation * originalPosition;
				transform.rotation = positionOrientation * originalRotation * Quaternion.Euler(shake);
				// Coasting loses a tenth of its speed each frame: 1, 0.9, 0.81. The next drag end
				// replaces it.
				dragVelocity *= 0.9f;
			}
		}
		if (MainData.controlType == MainData.ControlType.PointBased) {
			if (touchList.Count == 1) {
				PointerEventData p = touchList [0];
				Vector3 pos1 = pointBasedGetPosition (p.position);
				Vector3 pos2 = pointBasedGetPosition (p.position - p.delta);
				// The arc from the point under the pointer now to the point under it last frame.
				// It is applied in world space below.
				rotateVelocity = Quaternion.FromToRotation (pos1, pos2);
			} else if (touchList.Count == 2) {
				PointerEventData p1 = touchList [0];
				PointerEventData p2 = touchList [1];

				Vector3 p1pos1 = pointBasedGetPosition (p1.position);
				Vector3 p1pos2 = pointBasedGetPosition (p1.position - p1.delta);
				Vector3 p2pos1 = pointBasedGetPosition (p2.position);
				Vector3 p2pos2 = pointBasedGetPosition (p2.position - p2.delta);
			
				// Two pointers combine the first pointer's arc with the turn of the vector between
				// the two pointers' points.
				rotateVelocity = Quaternion.FromToRotation (p1pos1, p1pos2) * Quaternion.FromToRotation (p1pos1 - p2pos1, p1pos2 - p2pos2);
			} else {
				// Lerp with t 0.9 keeps 90 percent of the last rotation, so the globe coasts and
				// slows after release.
				rotateVelocity = Quaternion.Lerp (Quaternion.identity, rotateVelocity, 0.9f);
			}
			positionOrientation = rotateVelocity * positionOrientation;
			transform.position = positionOrientation * originalPosition;
			transform.rotation = positionOrientation * originalRotation * Quaternion.Euler(shake);
		}
		// Shake halves each frame: 10, 5, 2.5 degrees. It is seen only through the rotation
		// rebuilt above.
		shake *= 0.5f;

		// Volume is degrees turned per second divided by 90. For example, 0.9 degrees in a 0.02 s
		// frame is 45 per second, giving 0.5 times volumeMultiply and soundVolume.
		rollSound.volume = Quaternion.Angle (lastRotate, transform.rotation) / Time.deltaTime / 90f *volumeMultiply * MusicSoundController.soundVolume;
	}

	/// <summary>
	/// Returns the BG hit point under the screen position. Otherwise, it returns a point along the
	/// ray whose depth in the frame tilted by ha1 equals h1. The tilt only borrows the transform's
	/// direction conversions and is undone before returning.
	/// </summary>
	Vector3 pointBasedGetPosition (Vector3 screenPosition)
	{
		float h1 = Mathf.Sqrt (transform.position.magnitude * transform.position.magnitude - 4624f);
		float ha1 = Mathf.Asin (68f / transform.position.magnitude) / Mathf.PI * 180 - Vector3.Angle (transform.forward, -transform.position);

		Ray ray1 = GetComponent<Camera> ().ScreenPointToRay (screenPosition);
		RaycastHit hit;
		Vector3 pos;
		if (Physics.Raycast (ray1, out hit, 9999f, 1 << LayerMask.NameToLayer ("BG"))) {


			pos = hit.point;
		} else {
			Quaternion o1 = transform.rotation;
			transform.rotation = transform.rotation * Quaternion.Euler (-ha1, 0, 0);
			Vector3 lp1 = transform.InverseTransformDirection (ray1.direction);
			pos = ray1.origin + transform.TransformDirection (lp1 / lp1.z * h1);
			transform.rotation = o1;
		}
		return pos;
	}

	public int getTouchCount ()
	{
		return touchList.Count;
	}
}
