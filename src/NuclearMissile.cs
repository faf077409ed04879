/*
 * Missile that flies along a circular arc to a target. When its duration runs out, it spawns an
 * explosion and damages the hittables found near the target. init must run first, since it fixes
 * the start, arc center and end that Update interpolates between.
 */
using UnityEngine;

public class NuclearMissile : MonoBehaviour {
	public float randomAngle = 30;
	public float arcAngle = 160;
	public float duration = 3;
	public float effectiveRadius = 25;
	public GameObject explosionSource;
	public float damage = 8f;

	private float timer;
	private Vector3 startPosition;
	private Vector3 movementCenter;
	private Vector3 endPosition;
	private Vector3 up;

	public Object sender;

	public void init(Transform cameraTransform, Vector3 target){
		endPosition = target;

		// Points are rotated about the world origin: the center is the target turned once by rot,
		// and the start is turned twice. With no random yaw, arcAngle 160 puts them 80 and 160
		// degrees from the target, before the center is scaled to 50 to 75 percent of its
		// distance.
		Quaternion rot = Quaternion.AngleAxis(UnityEngine.Random.Range(-randomAngle,randomAngle),cameraTransform.up)*Quaternion.AngleAxis(arcAngle/2,cameraTransform.right);

		movementCenter = rot*endPosition;
		startPosition = rot*movementCenter;
		movementCenter *= UnityEngine.Random.Range(0.5f,0.75f);

		transform.position = startPosition;
		up = cameraTransform.up;
	}

	void Update () {
		// The sweep is 360 minus the angle between start and end seen from the center, so points
		// 90 degrees apart give 270. The facing direction is taken 90 degrees further along the
		// same arc.
		float angleStartEnd = 360-Vector3.Angle(startPosition - movementCenter, endPosition - movementCenter);
		Vector3 axis = Vector3.Cross(endPosition-movementCenter,startPosition - movementCenter);

		transform.position = Quaternion.AngleAxis(angleStartEnd*timer/duration,axis)*(startPosition - movementCenter)+(movementCenter);

		transform.rotation = Quaternion.LookRotation(Quaternion.AngleAxis(angleStartEnd*timer/duration+90,axis)*(startPosition - movementCenter),up);

		timer += Time.deltaTime;

		if(timer>duration){
			GameObject explosion = GameObject.Instantiate(explosionSource);
			explosion.transform.up = explosion.transform.position = transform.position;
			GetComponentInChildren<ParticleSystem>().Stop();
			Destroy(gameObject,0.5f);
			// Removing the component at once stops further Updates while the object lingers for
			// 0.5 s.
			Destroy(this);

			Collider[] colliders = Physics.OverlapSphere(endPosition,effectiveRadius);
			foreach(Collider c in colliders){
				IHittable hittable = (IHittable)(c.GetComponentInParent(typeof(IHittable)));
				if(hittable!=null){

					TempData.current.nukeHitRecord++;

					hittable.damage(new DamageData{damage=damage,type=DamageData.DamageType.Bounce,direction = (c.transform.position - transform.position).normalized});
				}
			}
		}
	}

	void OnDrawGizmosSelected(){
		Gizmos.DrawWireSphere(startPosition,2);
		Gizmos.DrawWireCube(movementCenter,Vector3.one*2);
		Gizmos.DrawWireSphere(endPosition,4);
	}
}
