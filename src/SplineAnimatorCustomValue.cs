/*
 * Moves this object along a spline by accumulated time wrapped into 0..1. It tints the object's
 * material between red and blue by the spline's custom value at that point.
 */
using UnityEngine;

[AddComponentMenu("")]
[RequireComponent(typeof(MeshRenderer))]
public class SplineAnimatorCustomValue : MonoBehaviour {
    //the spline we move along
    public Spline spline;
    public float offSet;
    public float passedTime = 0;

    public WrapMode wrapMode = WrapMode.Once;
    public float speed = 1f;

    void Update() {
        // update time
        passedTime += Time.deltaTime * speed;
        // offSet shifts the sampled parameter without changing passedTime. Under Once, values past
        // 1 reach the spline unwrapped.
        float v = WrapValue(passedTime + offSet, 0, 1, wrapMode);

        // A custom value of 0 gives pure red and 1 gives pure blue, while 0.25 mixes 0.75 red with
        // 0.25 blue. Accessing .material gives this renderer its own material instance.
        float color = spline.GetCustomValueOnSpline(v);
        // set position and rotation
        this.transform.position = spline.GetPositionOnSpline(v);
        this.transform.rotation = spline.GetOrientationOnSpline(v);
        // set color
        this.GetComponent<Renderer>().material.color = Color.red * (1 - color) + Color.blue * color;
    }

    /// <summary>
    /// Clamp pins 1.3 to 1, Loop turns it into 0.3 and PingPong into 0.7.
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
