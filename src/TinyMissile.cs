/*
 * A missile that init flies over duration seconds with DOTween. It then spawns its hit effect,
 * damages each IHittable within effectiveRadius of the end point and destroys itself.
 */
using UnityEngine;

public class TinyMissile : MonoBehaviour {
	private Vector3 startPosition;
	private Vector3 controlPosition;
	private Vector3 endPosition;

	public float damage = 1;
	public float effectiveRadius = 10;
	public Object sender;
	public GameObject hitEffectSource;

	public void init(Vector3 startPos, Vector3 controlPos, Vector3 endPos, float duration) {
		transform.position = startPos;
		float t = 0;
		DG.Tweening.DOTween.To
		(
			() => t,
			(val) =>
			{
				// The nested lerps form a quadratic Bezier curve. At t = 0.5 the point is a
				// quarter start, a half control and a quarter end.
				transform.position = Vector3.Lerp(Vector3.Lerp(startPos, controlPos, t), Vector3.Lerp(controlPos, endPos, t), t);
				t = val;
			},
			1, duration
		)
		.SetEase(DG.Tweening.Ease.Linear)
		.OnComplete
		(
			() =>
			{
				var effect = GameObject.Instantiate<GameObject>(hitEffectSource);
				var up = endPos;
				effect.transform.position = up;
				effect.transform.up = up;
				var colliders = Physics.OverlapSphere(endPos, effectiveRadius);

				foreach (var collider in colliders) {
					var hittable = collider.GetComponentInParent(typeof(IHittable)) as IHittable;
					if (hittable != null) {
						// Any object given as sender makes the hit count as enemy damage.
						hittable.damage(
							new DamageData
							{
								damage = damage,
								isEnemy = sender != null,
								sender = sender
							}
						);
					}
				}

				Destroy(gameObject);
			}
		);
	}
}
