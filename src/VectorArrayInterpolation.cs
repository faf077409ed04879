/*
 * Moves animatedObject back and forth along a Hermite curve through vectorData, taking one second
 * each way. The curve is drawn as gizmo lines at lineResolution steps per segment.
 */
using UnityEngine;

[AddComponentMenu("")]
public class VectorArrayInterpolation : MonoBehaviour 
{
	public Vector3[] vectorData;
	public float lineResolution;
	public Transform animatedObject;
	
	private float parameter;
	
	void Update () 
	{
		parameter = Mathf.PingPong(Time.realtimeSinceStartup, 1f);
	
		int i = Mathf.FloorToInt((vectorData.Length-1)*parameter);
		float psegment = 1.0f/(vectorData.Length-1);
		// Splits the global parameter into segment i and local p2. For example, with 5 points,
		// parameter 0.6 gives i = 2, a segment width of 0.25 and p2 = 0.4.
		float p2 = (parameter - i*psegment)/psegment;
		
		SplineInterpolator si = new HermiteInterpolator();
		
		Vector3 v = si.InterpolateVector(p2, i, false, vectorData);
			
		animatedObject.transform.position = v;
	}
	
	void OnDrawGizmos()
	{
		SplineInterpolator si = new HermiteInterpolator();
		
		float psegment = 1.0f/lineResolution;
		// Each index is drawn as a segment sampled from 0 to 1 in steps of 1/lineResolution.
		for(int i = 0; i < vectorData.Length; i++) {
			for(float p = 0; p <= 1-psegment; p += psegment) {
				
				Vector3 v1					= si.InterpolateVector(p, i, false, vectorData);
				Vector3 v2					= si.InterpolateVector(p + psegment, i, false, vectorData);
				
				Gizmos.DrawLine(v1, v2);
			}
		}
	}
}
