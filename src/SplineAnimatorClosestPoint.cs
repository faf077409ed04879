using UnityEngine;

/// <summary>
/// Moves this object to the spline point nearest the target each frame, shifted along the spline by
/// offset.
/// </summary>
[AddComponentMenu("SuperSplines/Animation/Closest Point Animator")]
public class SplineAnimatorClosestPoint : MonoBehaviour {
	//the spline we move along
	public Spline spline;
	//the target we try to follow
	public Transform target;
    // offset in time
    public float offset; 
	/// <summary>
	/// Once and any mode not listed in WrapValue pass the parameter through unchanged, so closest
	/// param plus offset can leave 0..1.
	/// </summary>
	public WrapMode wMode = WrapMode.Once;
	//number of iterations in which we findin the closest point
	public int iterations	= 5;
	//difference by which we go back and forth
	public float diff = 0.5f;
	
	
	void Update () {
		if(target == null || spline == null)return;
        // get closest point
        float time = WrapValue(spline.GetClosestPointParam(target.position, iterations) + offset, 0f, 1f, wMode);
  
        
        //set position and rotation
		this.transform.position = spline.GetPositionOnSpline(time);
        this.transform.rotation = spline.GetOrientationOnSpline(time);
    }

    /// <summary>
    /// Maps v into start..end by mode. With 0..1, Loop turns 1.25 into 0.25 and PingPong turns it
    /// into 0.75.
    /// </summary>
    private float WrapValue(float v, float start, float end, WrapMode wMode) {
        switch (wMode) {
            case WrapMode.Clamp:
            case WrapMode.ClampForever:
                return Mathf.Clamp(v, start, end);
            case WrapMode.Loop:
            case WrapMode.Default:
                return Mathf.Repeat(v, end - start) + start;
            case WrapMode.PingPong:
                return Mathf.PingPong(v, end - start) + start;
        }
        return v;
    }
}
