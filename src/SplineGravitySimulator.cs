using UnityEngine;

[AddComponentMenu("SuperSplines/Animation/Gravity Animator")]
public class SplineGravitySimulator : MonoBehaviour {
	//the spline we move along
	public Spline spline;
	// gravitational constant net versus earth
	public float gravityConstant = 9.81f;
	//number of iterations in which we findin the closest point
	public int iterations	= 5;
	
	/// <summary>
	/// Gravity comes only from the spline, so Unity's own gravity is turned off.
	/// </summary>
	void Start () {
		this.GetComponent<Rigidbody>().useGravity = false;
	}
	
	void FixedUpdate () {
		if(this.GetComponent<Rigidbody>() == null || spline == null)return;
		// get current position
		Vector3 currentPosition = spline.GetPositionOnSpline(spline.GetClosestPointParam(this.GetComponent<Rigidbody>().position, iterations));
		// get direction vector from current position to the center of the spline
		Vector3 currentDirection = currentPosition - this.GetComponent<Rigidbody>().position;
		// get the gravitational vector using Newtons's gravitational law
		Vector3 gravity = currentDirection * Mathf.Pow(currentDirection.magnitude, -3) * gravityConstant * this.GetComponent<Rigidbody>().mass;
		// add the gravitational foce to the rigid body
		this.GetComponent<Rigidbody>().AddForce(gravity);
	}
}
