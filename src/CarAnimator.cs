/*
 * Drives this object along a spline by accumulated time wrapped into 0..1. It also shifts the
 * object sideways by half the spline's custom value at that point.
 */
using UnityEngine;

[AddComponentMenu("")]
public class CarAnimator : MonoBehaviour 
{
	//the spline we move along
	public Spline spline;
	public float passedTime 		= 0; 
    //  rotation offset 
    public float rotationOffset = 0;

    public WrapMode wrapMode = WrapMode.Once;
	public float speed = 1f;

	void Update () 
	{
		// update time
		passedTime += Time.deltaTime * speed;
		// set position and rotation
		float v = WrapValue(passedTime, 0, 1, wrapMode);
		// Orientation is sampled at a parameter shifted by rotationOffset and is wrapped on its
		// own, apart from the position.
		this.transform.rotation = spline.GetOrientationOnSpline(WrapValue(passedTime + rotationOffset, 0, 1, wrapMode));
		this.transform.position = spline.GetPositionOnSpline(v) - this.transform.right * spline.GetCustomValueOnSpline(v) * 0.5f;
	}

    /// <summary>
    /// Maps v into start..end. For example, Loop turns 1.25 into 0.25 and PingPong turns it into
    /// 0.75, while Once and any other mode return v unchanged.
    /// </summary>
    private float WrapValue(float v, float start, float end, WrapMode wMode) {
        switch (wMode) {
            case WrapMode.Clamp:
            case WrapMode.ClampForever:
                return Mathf.Clamp(v, start, end);
            case WrapMode.Loop:
            case WrapMode.Default:
                return Mathf.Repeat(v, end-start) + start;
            case WrapMode.PingPong:
                return Mathf.PingPong(v, end - start) + start;
        }
        return v;
    }
}
