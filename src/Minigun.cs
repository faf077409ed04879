/*
 * Hold-to-fire weapon. While any pointer is held on the earth, a timer winds up. Past warmUpTime
 * the gun fires rays through the crosshair, damaging hittables and spawning hit debris. The
 * pointer handlers maintain touchList, which Update reads each frame, and Update does nothing
 * until activate has set _isActivated and the crosshair intro tween.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class Minigun:PlayerWeapon{

	public float warmUpTime = 1;
	public float coolDownTime = 1;
	public float frequency = 6;
	public float shootError = 2;
	public float camShake = 1;
	public float uiShake = 5;
	public float damage = 0.6f;

	public AudioSource startSound;
	public AudioSource fireSound;
	public CameraController cameraCtrl;
	public GameObject uiRoot;
	public RectTransform crosshair;
	public Image crosshairFill;
	private float timer;
	private bool isInit = false;
	private Vector3 crosshairPosition;
	private float gunTimer;

	public GameObject[] hitEffect;

	/// <summary>
	/// Pointers currently held down. Any entry counts as holding the trigger, so with multi-touch
	/// the gun keeps firing until every pointer is released.
	/// </summary>
	private List<PointerEventData> touchList = new List<PointerEventData>();

	private void OnEnable(){
		uiRoot.SetActive(false);
	}

	public override void activate(){
		base.activate();
		GameController.instance.gameLibrary.leftBall.doIdleAnimation();
		GameController.instance.gameLibrary.rightBall.doRemotePickAnimation();
		// The rest position is captured only on the first activation, so later activations never
		// read a position left offset by the intro or by shake.
		if(!isInit){
			crosshairPosition = crosshair.localPosition;
			isInit = true;
		}
		uiRoot.SetActive(true);
		crosshair.localPosition = crosshairPosition+new Vector3(0,-50,0);
		startingTween = crosshair.DOLocalMove(crosshairPosition,0.5f).SetEase(Ease.OutBack);

		startSound.volume = fireSound.volume = MusicSoundController.soundVolume;
		touchList.Clear();
	}
	public override void deactivate(){
		base.deactivate();
		uiRoot.SetActive(false);
		gunTimer = 0;
		timer = 0;
		speakTime = 0;
		startSound.Stop();
		fireSound.Stop();
	}
	public override void onEarthPointerStart(BaseEventData baseEvent){
		base.onEarthPointerStart(baseEvent);
		PointerEventData pointEvent = baseEvent as PointerEventData;
		touchList.Add(pointEvent);
	}
	public override void onEarthPointerEnd(BaseEventData baseEvent){
		base.onEarthPointerEnd(baseEvent);
		PointerEventData pointEvent = baseEvent as PointerEventData;
		touchList.Remove(pointEvent);
	}

	DG.Tweening.Tween startingTween;
	float speakTime;

	void Update(){
		if(!_isActivated){
			return;
		}

		// The timer rises while held and falls otherwise, then is clamped to
		// 0..warmUpTime+coolDownTime. With both at 1, holding for 2 s gives timer 2, and after
		// release the gun keeps firing for 1 s until the timer drops back to 1.
		if(touchList.Count>0){
			timer += Time.deltaTime;
		}else{
			timer -= Time.deltaTime;
		}
		crosshairFill.fillAmount = timer/warmUpTime;
		timer = Mathf.Clamp(timer,0,warmUpTime+coolDownTime);

		// While the intro tween plays, it owns the crosshair position. Afterwards the crosshair
		// jitters by up to uiShake while firing.
		if(!startingTween.IsPlaying()){
			if(timer>warmUpTime){
				crosshair.localPosition = crosshairPosition+UnityEngine.Random.insideUnitSphere*uiShake;
			}else{
				crosshair.localPosition = crosshairPosition;
			}
		}

		if(timer>warmUpTime){
			// gunTimer accumulates shots: frequency 6 adds 6 per second, and each whole unit above
			// 1 fires one ray, so a long frame can fire several rays in this loop.
			if(frequency>0){
				gunTimer += Time.deltaTime*frequency;
			}
			while(gunTimer>1){
				gunTimer--;
				RaycastHit hit;
				Vector3 screenPoint = RectTransformUtility.WorldToScreenPoint(null,crosshair.position);
				TempData.current.minigunRecord++;
				Ray ray = Camera.main.ScreenPointToRay(screenPoint);
				// Tilts the ray by a random angle of up to shootError degrees on each axis to
				// spread the shots.
				ray.direction = Quaternion.Euler(UnityEngine.Random.Range(-shootError,shootError),UnityEngine.Random.Range(-shootError,shootError),UnityEngine.Random.Range(-shootError,shootError))*ray.direction;
				if (Physics.Raycast (ray, out hit, 9999, 1 << LayerMask.NameToLayer("BG") | 1 << LayerMask.NameToLayer ("Objects"))) {

					GameController.instance.camera.shake = new Vector3(UnityEngine.Random.Range(-camShake,camShake),UnityEngine.Random.Range(-camShake,camShake),UnityEngine.Random.Range(-camShake,camShake));

					// Only Objects-layer hits deal damage; BG hits still shake the camera and
					// spawn debris.
					if(hit.collider.gameObject.layer==LayerMask.NameToLayer("Objects")){
						IHittable hittable = (IHittable)(hit.collider.gameObject.GetComponentInParent(typeof(IHittable)));
						if(hittable!=null){
							hittable.damage(new DamageData{damage=damage});
						}
					}

					for(int i=0;i<5;i++){
						GameObject newHit = GameObject.Instantiate(hitEffect[UnityEngine.Random.Range(0,hitEffect.Length)]);
						newHit.transform.position = hit.point;
						float range = 60;
						// Each of the five pieces points within 60 degrees of the inward normal
						// and then moves 8 to 16 units back along that direction, away from the
						// surface, shrinking to nothing over 0.4 s.
						newHit.transform.forward = Quaternion.Euler(UnityEngine.Random.Range(-range,range),UnityEngine.Random.Range(-range,range),UnityEngine.Random.Range(-range,range))*-hit.normal;
						newHit.transform.localScale *= UnityEngine.Random.Range(1f,2f);
						newHit.transform.DOMove(newHit.transform.position-newHit.transform.forward*UnityEngine.Random.Range(8f,16f),0.4f);
						newHit.transform.DOScale(0,0.4f);
						Destroy(newHit,0.4f);
					}
				}
			}

			// speakTime records the last moment text was showing, so a new line is said only after
			// 2 s with no text.
			if(GameController.instance.uiLibrary.upperTextBubble.isShowingText()){
				speakTime = Time.time;
			}else if(Time.time-speakTime>2){

				if(GameController.instance.uiLibrary.upperTextBubble.isShowingText()){

				}else if(UnityEngine.Random.value<0.6f){
					string[] gunTapTitle = new string[]{"RaDadadadadada","Eat lead","Pew! Pew! Pew!"};
					GameController.instance.uiLibrary.upperTextBubble.showText(gunTapTitle[UnityEngine.Random.Range(0,gunTapTitle.Length)]);
				}else{
					string[] gunTapTitle = new string[]{"YAAAAaaaaaa","sorry"};
					GameController.instance.uiLibrary.upperTextBubble.showText(gunTapTitle[UnityEngine.Random.Range(0,gunTapTitle.Length)],true);
				}

				speakTime = Time.time;
			}

			if(MusicSoundController.soundVolume>0){
				if(!fireSound.isPlaying){
					fireSound.Play();
				}
				startSound.Stop();
			}
		}else{
			gunTimer = 0;
			if(MusicSoundController.soundVolume>0){
				if(timer>0){
					// Lerp clamps its factor to 0..1, so timer 0.5 gives pitch 0.75 and anything
					// from 1 s on gives 1.
					startSound.pitch = Mathf.Lerp(0.5f,1,timer);
					if(!startSound.isPlaying){
						startSound.Play();
					}
				}else{
					startSound.Stop();
				}
				fireSound.Stop();
			}
		}
	}
}
