/*
 * Carries one hit to an IHittable: amount, kind, sender, enemy flag and push direction.
 */
using UnityEngine;

public class DamageData  {

    public enum DamageType {
        Normal,
        Electric,
        Bounce,
    }

    public Object sender;
    public bool isEnemy;
    public float damage;
    public bool ignoreHappiness;
    public DamageType type;
    public Vector3 direction;
}
