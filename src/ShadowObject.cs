using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Casts a round shadow of diameter size (times the x scale) that ShadowManager draws while enabled.
/// </summary>
public class ShadowObject : MonoBehaviour {
	public static List<ShadowObject> list = new List<ShadowObject>();
	public float size = 1;

	void OnEnable() {
		list.Add(this);
	}

	void OnDisable() {
		list.Remove(this);
	}
}
