/*
 * Tap-to-launch weapon. A tap on the ground, once the cooldown has finished, launches a
 * NuclearMissile toward the tapped point, says a line, sounds the siren and restarts the cooldown.
 * Update counts the cooldown down, and getProgress turns it into readiness.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NuclearSystem:PlayerWeapon{

	public NuclearMissile missileSource;

	public GameObject tapEffect;

	private float coolDown;
	public float coolDownDuration = 1;

	public AudioClip nukeSiren;

	public override void activate(){
		base.activate();
		GameController.instance.gameLibrary.leftBall.doKeyUpAnimation();
		GameController.instance.gameLibrary.rightBall.doKeyUpAnimation();
	}

	public override void onEarthTap(BaseEventData baseEvent){

		PointerEventData pointEvent = baseEvent as PointerEventData;

		if(pointEvent.dragging){
			return;
		}

			// Progress below 1 means the cooldown is still running, so the tap only plays the fail
			// sound.
			if(getProgress()<1){
				MusicSoundController.playSound(GameController.instance.soundLibrary.failTap);
				return;
			}

			RaycastHit hit;
			// Only the BG layer is tested, so the missile targets the ground point under the tap.
			if(raycastGround(pointEvent.pressPosition,out hit)){

			// No new line is shown while the bubble still has text. Otherwise 60 percent of
			// launches use the first set and the rest use the second, shown with the extra flag.
			if(GameController.instance.uiLibrary.upperTextBubble.isShowingText()){

			}else if(UnityEngine.Random.value<0.6f){
				string[] nukeTapTitle = new string[]{"God bless 'MERICA!","Freak Yeah!","Better dead than red","War, war never changes","For greater good","Freedom!","Democracy!","Look at the blast!","It's time to take it SERIOUS","whoa, oh, oh, oh\nI'm radioactive, radioactive","Better safe than sorry","This is crime against humanity... but for justice!","This is going to be fun!"};
				GameController.instance.uiLibrary.upperTextBubble.showText(nukeTapTitle[UnityEngine.Random.Range(0,nukeTapTitle.Length)]);
			}else{
				string[] nukeTapTitle = new string[]{"We play god\nWe shouldn't PLAY GOD","What have we became?!","Oh god why?","What have we done?","Nuclear Missile Launched","I did horrible thing today","May god forgive us","Well, we have to do this..."};
				GameController.instance.uiLibrary.upperTextBubble.showText(nukeTapTitle[UnityEngine.Random.Range(0,nukeTapTitle.Length)],true);
			}

			TempData.current.nukeRecord++;

			coolDown = coolDownDuration;
				NuclearMissile newMissile = GameObject.Instantiate(missileSource);
				newMissile.init(Camera.main.transform, hit.point);

			MusicSoundController.playSound(nukeSiren);
			GameController.instance.gameLibrary.leftBall.doKeyDownAnimation();
			GameController.instance.gameLibrary.rightBall.doKeyDownAnimation();

				createTapEffect(tapEffect,hit);
			}
	}

	public override float getProgress(){
		// With coolDownDuration 1 and 0.25 s left, this gives 0.75. Update can take coolDown
		// slightly below zero, so the result may slightly exceed 1.
		return 1-coolDown/coolDownDuration;
	}

	void Update(){
		if(coolDown>0){
			coolDown-= Time.deltaTime;
		}
	}
}
