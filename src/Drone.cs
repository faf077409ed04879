using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Taser drone. Each tap sends a copy of this object from the camera to the tapped point over
/// flightTime; there it gives an electric hit to everything within effectiveRadius and is removed.
/// </summary>
public class Drone:PlayerWeapon{
	public static List<Drone> list = new List<Drone>();

	public float flightTime = 2;
	public float effectiveRadius = 10;
	public float damage = 1;

	private float timer;
	private Vector3 startPosition;
	private Vector3 endPosition;

	public override void activate(){
		base.activate();
		GameController.instance.gameLibrary.rightBall.doRemotePickAnimation();
	}

	public override void onEarthTap(BaseEventData baseEvent){

		PointerEventData pointEvent = baseEvent as PointerEventData;

		if(pointEvent.dragging){
			return;
		}

		RaycastHit hit;
		if(_isActivated && raycast(pointEvent.pressPosition,out hit)){
			TempData.current.droneRecord++;
			Drone drone = Instantiate(this);
			drone.startPosition = drone.transform.position = Camera.main.transform.position;
			drone.endPosition = hit.point;
			list.Add(drone);
		}
	}

	// 0 at launch, 1 on arrival.
	public float getNormalizedTime(){
		return Mathf.Clamp01(timer/flightTime);
	}

	void Update(){
		// Only the launched copies fly; the weapon itself stays put.
		if(!list.Contains(this)){
			return;
		}
		timer += Time.deltaTime;
		transform.position = Vector3.Lerp(startPosition,endPosition,getNormalizedTime());
		if(timer>=flightTime){
			list.Remove(this);
			Collider[] colliders = Physics.OverlapSphere(endPosition,effectiveRadius);
			foreach(Collider c in colliders){
				IHittable hittable = (IHittable)(c.GetComponentInParent(typeof(IHittable)));
				if(hittable!=null){
					TempData.current.taserRecord++;
					hittable.damage(new DamageData{damage=damage,type=DamageData.DamageType.Electric});
				}
			}
			Destroy(gameObject);
		}
	}

	void OnDestroy(){
		list.Remove(this);
	}
}
