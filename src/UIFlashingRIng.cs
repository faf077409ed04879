/*
 * Pulses a UI graphic once per duration: over each cycle its alpha fades from the original to zero
 * while its scale grows from 1× to size×, then it snaps back.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFlashingRIng : MonoBehaviour {
    private Vector3 oriScale;
    private Color oriColor;
    private Graphic graphic;
    public float duration = 1;
    public float size = 2;

    // Use this for initialization
    void Start() {
        graphic = GetComponent<Graphic>();
        oriColor = graphic.color;
        oriScale = graphic.transform.localScale;
    }

    // Update is called once per frame
    void Update() {
        // For example, duration 1 at time 2.25 gives t = 0.25, so with size 2 the scale is 1.25×.
        var t = Time.time % duration / duration;
        var current = oriColor;
        current.a = Mathf.Lerp(current.a, 0, t);
        graphic.color = current;
        graphic.transform.localScale = oriScale * Mathf.Lerp(1, size, t);
    }
}
