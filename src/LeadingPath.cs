/*
 * Builds a strip mesh that arcs around the origin between two directions and scrolls its texture.
 * updateMesh reuses one Mesh and cuts the arc into pieces of at most angle degrees. It places each
 * cross-section along the interpolated direction, at a radius blending from startRadius to
 * endRadius, width units across. Update scrolls the texture by textureOffset per second.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class LeadingPath : MonoBehaviour {

	private Mesh mesh;

	public float angle = 5f;
	public float startRadius = 70f;
	public float endRadius = 60f;
	public float width = 4f;
	public float textureScaleMultiply = -0.1f;
	public Vector2 textureOffset;

	private float timer;

	public void updateMesh(Vector3 startNormal, Vector3 endNormal){

		if (mesh == null) {
			mesh = new Mesh ();
			GetComponent<MeshFilter> ().sharedMesh = mesh;
		} else {
			mesh.Clear ();
		}

		// A 23-degree arc with angle 5 gives ceil(4.6) = 5 pieces, 12 vertices and 30 triangle
		// indices; identical normals give 0 pieces and a mesh with no triangles.
		int polygon = Mathf.CeilToInt (Vector3.Angle (startNormal, endNormal) / angle);

		Quaternion start = Quaternion.FromToRotation (Vector3.up, startNormal);
		Quaternion end = Quaternion.FromToRotation (Vector3.up, endNormal);

		Vector3[] vertices = new Vector3[(polygon + 1) * 2];
		Vector2[] uv = new Vector2[(polygon + 1) * 2];
		int[] triangles = new int[polygon * 6];

		for (int i=0; i<polygon; i++) {

			Quaternion curStart = Quaternion.Lerp (start, end, (float)i / polygon);
			Quaternion curEnd = Quaternion.Lerp (start, end, (float)(i + 1) / polygon);

			Vector3 curStartNormal = curStart * Vector3.up;
			Vector3 curEndNormal = curEnd * Vector3.up;

			// The half-width offset runs perpendicular to both the step direction and the mid
			// normal, which turns each centre point into a left and right edge.
			Vector3 curOuter = Vector3.Cross ((curEndNormal - curStartNormal).normalized, ((curStartNormal + curEndNormal) / 2f).normalized).normalized * width / 2f;

			float curDeltaAngle = Quaternion.Angle (curStart, end);
			float nextDeltaAngle = Quaternion.Angle (curEnd, end);
			float nextRadius = Mathf.Lerp(startRadius, endRadius, (float)(i+1) / polygon);

			if (i == 0) {
				float curRadius = Mathf.Lerp(startRadius, endRadius, (float)i / polygon);
				vertices [0] = curStartNormal * curRadius + curOuter;
				vertices [1] = curStartNormal * curRadius - curOuter;

				// v grows with the angle still left to the end, scaled by textureScaleMultiply, so
				// the texture stays anchored at the path's end.
				uv [0] = new Vector2 (0, curDeltaAngle * textureScaleMultiply);
				uv [1] = new Vector2 (1, curDeltaAngle * textureScaleMultiply);
			}

			vertices [i * 2 + 2] = curEndNormal * nextRadius + curOuter;
			vertices [i * 2 + 3] = curEndNormal * nextRadius - curOuter;

			uv [i * 2 + 2] = new Vector2(0, nextDeltaAngle * textureScaleMultiply);
			uv [i * 2 + 3] = new Vector2(1, nextDeltaAngle * textureScaleMultiply);

			// Each piece is two triangles joining cross-section i (vertices 2i and 2i+1) to
			// cross-section i+1.
			triangles [i * 6] = i * 2;
			triangles [i * 6 + 1] = i * 2 + 2;
			triangles [i * 6 + 2] = i * 2 + 3;

			triangles [i * 6 + 3] = i * 2;
			triangles [i * 6 + 4] = i * 2 + 3;
			triangles [i * 6 + 5] = i * 2 + 1;

		}

		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;

		mesh.RecalculateNormals ();
		mesh.RecalculateBounds ();
	}

	void Update ()
	{
		timer += Time.deltaTime;
		// Reading material gives this renderer its own material instance, so only this path
		// scrolls.
		GetComponent<Renderer> ().material.mainTextureOffset = textureOffset * timer;
	}
}
