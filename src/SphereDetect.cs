using UnityEngine;

/// <summary>
/// Ray against sphere. hit.origin is the nearest point ahead on the surface, hit.direction its outward normal.
/// </summary>
public class SphereDetect {
	public static bool raycast(Ray ray, Vector3 centre, float radius, out Ray hit) {
		Vector3 offset = ray.origin - centre;
		float b = Vector3.Dot(offset, ray.direction);
		float d = b * b - (Vector3.Dot(offset, offset) - radius * radius);
		hit = default(Ray);
		if (d < 0)
			return false;
		// The near root, or the far one when the ray starts inside the sphere.
		float t = -b - Mathf.Sqrt(d);
		if (t < 0)
			t = -b + Mathf.Sqrt(d);
		if (t < 0)
			return false;
		Vector3 point = ray.origin + ray.direction * t;
		hit = new Ray(point, point - centre);
		return true;
	}
}
