using DG.Tweening;
using UnityEngine;

/// <summary>
/// Icon of a running crisis in the game screen's row; it pops in when the crisis starts.
/// </summary>
public class CrisisIcon : MonoBehaviour {
	void Start() {
		transform.localScale = Vector3.zero;
		transform.DOScale(Vector3.one, 0.5f);
	}
}
