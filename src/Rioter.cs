/*
 * Marks its object as a crisis with GameController between Start and OnDestroy.
 */
using UnityEngine;

public class Rioter : MonoBehaviour {
	private void Start() {
		GameController.registerCrisis(this);
	}

	private void OnDestroy() {
		GameController.unregisterCrisis(this);
	}
}
