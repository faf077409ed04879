/*
 * Weapons find this with GetComponentInParent on a hit collider and call damage.
 */
using UnityEngine;

public interface IHittable
{
	void damage(DamageData damageData);
	float getHealthRate();
}
