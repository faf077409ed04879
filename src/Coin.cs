using UnityEngine;

/// <summary>
/// A coin GameController drops on the globe. Any hit collects it: one coin for the round's record.
/// </summary>
public class Coin : MonoBehaviour, IHittable {

	public void damage(DamageData damageData) {
		TempData.current.coinRecord++;
		Destroy(gameObject);
	}

	public float getHealthRate() {
		return 1;
	}
}
