/*
 * Runs in edit mode as well. It sizes a world-space canvas to a fixed height with a width that
 * matches the screen aspect. When both cameras are set, it places the canvas on positionRef's
 * forward axis at its current depth and faces it the same way. It then scales the canvas so its
 * height spans projectRef's vertical view at that depth.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WorldCanvasResize : MonoBehaviour {
    public Camera positionRef;
    public Camera projectRef;
    public float height = 600f;
    // Update is called once per frame
    void Update () {
        updateSize();
	}
    public void updateSize() {
        RectTransform rectTransform = GetComponent<RectTransform>();
        // For example, height 600 on a 1920×1080 screen gives a width of about 1066.7.
        rectTransform.sizeDelta = new Vector2(height / Screen.height * Screen.width, height);
        if (positionRef && projectRef) {
            //sync position
            Vector3 pv = positionRef.transform.InverseTransformPoint(transform.position);
            pv.x = 0;
            pv.y = 0;
            rectTransform.transform.position = positionRef.transform.TransformPoint(pv);
            //sync size
            float originalDistance = pv.z;
            // Corners at normalised depth 1 are unprojected into view space. They are rescaled to
            // z = -depth, since view space looks down -z, and then taken to world space through
            // positionRef.
            Matrix4x4 inverseProjectionMatrix = Matrix4x4.Perspective(projectRef.fieldOfView, projectRef.aspect, projectRef.nearClipPlane, projectRef.farClipPlane).inverse;
            Vector3 topRight = inverseProjectionMatrix.MultiplyPoint(new Vector3(-1, 1, 1));
            Vector3 bottomRight = inverseProjectionMatrix.MultiplyPoint(new Vector3(-1, -1, 1));
            topRight *= -originalDistance / topRight.z;
            topRight = positionRef.worldToCameraMatrix.inverse.MultiplyPoint(topRight);
            bottomRight *= -originalDistance / bottomRight.z;
            bottomRight = positionRef.worldToCameraMatrix.inverse.MultiplyPoint(bottomRight);
            rectTransform.transform.rotation = positionRef.transform.rotation;
            // With a 60 degree FOV at depth 10, the view is about 11.55 units tall, so height 600
            // gives a scale of about 0.0192.
            rectTransform.transform.localScale = Vector3.one * (Vector3.Distance(topRight, bottomRight) / height);
        }
    }
}
