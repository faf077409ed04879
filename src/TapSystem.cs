/*
 * A tap on an Objects-layer collider deals 1 damage and plays a sound, while a tap on bare ground
 * leaves a tap effect and plays a different sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TapSystem:PlayerWeapon{

	public GameObject tapEffect;

	public AudioClip tapCountry;
	public AudioClip tapGround;

	public override void onEarthTap(BaseEventData baseEvent){

		PointerEventData pointEvent = baseEvent as PointerEventData;

		if(pointEvent.dragging){
			return;
		}


		if(_isActivated){
			RaycastHit hit;
			// tapResult is 0 when no object is hit, 1 for an object and -1 for a coin. A coin
			// still takes damage, but it plays the coin sound instead and is not counted in
			// tapRecord.
			int tapResult = 0;
			if(raycast(pointEvent.pressPosition,out hit)){
				if(hit.collider.gameObject.layer==LayerMask.NameToLayer("Objects")){
					tapResult = 1;
					IHittable hittable = (IHittable)(hit.collider.gameObject.GetComponentInParent(typeof(IHittable)));
					if(hittable!=null){
						hittable.damage(new DamageData{damage=1});
					}
					Coin coin = hit.collider.GetComponentInParent<Coin>();
					if(coin){
						MusicSoundController.playSound(GameController.instance.soundLibrary.coins);
						tapResult = -1;
					}
				}
			}
			if(tapResult == -1){

			}else if(tapResult == 1){
				MusicSoundController.playSound(tapCountry);
				TempData.current.tapRecord++;
			}else if(raycastGround(pointEvent.pressPosition,out hit)){
				createTapEffect(tapEffect,hit);
				MusicSoundController.playSound(tapGround);
			}
		}
	}
}
