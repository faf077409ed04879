/*
 * Renders targetCamera into the screen area that this RectTransform covers as seen through
 * referenceCamera, in edit mode too. Each LateUpdate the rect is measured, shrunk by margin and
 * clipped to the screen. The camera's viewport and projection are then set so that clipping crops
 * the picture rather than squashing it. A rect wholly off screen turns the camera off.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MainMenuButton : MonoBehaviour {
	public Camera targetCamera;
	public Camera referenceCamera;

	public float margin = 5;

	public Rect getScreenRect() {
		var rt = GetComponent<RectTransform>();
		var corners = new Vector3[4];
		rt.GetWorldCorners(corners);

		for(var i=0; i<corners.Length; i++) {
			corners[i] = referenceCamera.WorldToScreenPoint(corners[i]);
		}

		// The corners are projected to screen pixels and their min and max taken, so a rotated
		// rect yields its bounding box. margin then pulls each side in, by 5 pixels by default.
		return Rect.MinMaxRect(
			Mathf.Min(corners[0].x, corners[1].x, corners[2].x, corners[3].x) + margin,
			Mathf.Min(corners[0].y, corners[1].y, corners[2].y, corners[3].y) + margin,
			Mathf.Max(corners[0].x, corners[1].x, corners[2].x, corners[3].x) - margin,
			Mathf.Max(corners[0].y, corners[1].y, corners[2].y, corners[3].y) - margin
		);
	}

	private void LateUpdate() {
		if(targetCamera == null || referenceCamera == null)
			return;

		if (!enabled)
			return;
		var rect = getScreenRect();
		var fullRect = new Rect(0, 0, Screen.width, Screen.height);

		if(fullRect.Overlaps(rect)) {
			var region = rect;
			if (rect.yMin < fullRect.yMin) region.yMin = fullRect.yMin;
			if (rect.yMax > fullRect.yMax) region.yMax = fullRect.yMax;
			if (rect.xMin < fullRect.xMin) region.xMin = fullRect.xMin;
			if (rect.xMax > fullRect.xMax) region.xMax = fullRect.xMax;

			targetCamera.enabled = true;
			// pixelRect is the visible region, and so is the aspect ratio.
			targetCamera.pixelRect = region;
			// Scaling by rect.height / region.height and shifting y keeps the framing of the full
			// rect. Example: a 400-pixel rect with its lower 200 pixels off screen gives scale 2
			// and a y offset of (-200 + 0) / 200 = -1.
			targetCamera.projectionMatrix = (
				Matrix4x4.TRS(
					new Vector3(0, ((rect.yMin - region.yMin) + (rect.yMax - region.yMax)) / region.height, 0),
					Quaternion.identity,
					new Vector3(rect.height / region.height, rect.height / region.height, 1)
				) *
				Matrix4x4.Perspective(targetCamera.fieldOfView, region.width / region.height, targetCamera.nearClipPlane, targetCamera.farClipPlane)
			);
		} else {
			targetCamera.enabled = false;
		}
	}

	void OnDrawGizmos() {
		if (referenceCamera == null)
			return;
		var corners = new Vector3[4];
		var rt = GetComponent<RectTransform>();
		rt.GetWorldCorners(corners);

		for (var i = 0; i < corners.Length; i++) {
			Gizmos.DrawWireSphere(referenceCamera.WorldToScreenPoint(corners[i]), 0.5f);
		}
	}
}
