/*
 * Weapon that cannot attack. Activating it shows a satellite whose body drops in, whose panels
 * unfold and whose radar ring fades in over startDuration; it then bobs, and LateUpdate draws a
 * radar dot for each crisis. A tap only shows a message and plays the fail sound. Awake caches the
 * rest values first, and deactivate stops the coroutine, kills the tweens and hides everything.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class Satellite:PlayerWeapon{
	public GameObject root;
	public FaceToCamera cameraLocater;
	public Transform satellite;
	public Transform ceilRootPositive;
	public Transform ceilRootNegative;
	public Transform[] ceilsPositive;
	public Transform[] ceilsNegative;
	public float startHeight = 5;
	public float startAngle = 45;
	public float startDuration = 2;
	public float lineMaxRadius = 24;
	public float uiAngle = 45;
	public float uiDotHeight = 78;

	private Vector3 satelliteOriPos;

	public LineRenderer line;
	public ParticleSystem particles;

	public Renderer radarCircle;
	private bool radarReady;
	private Vector3 radarOriScale;

	public override void onEarthTap(BaseEventData baseEvent){

		PointerEventData pointEvent = baseEvent as PointerEventData;

		if(pointEvent.dragging){
			return;
		}
		string[] satelliteTitle = new string[]{"This satellite is just for spying","Satellite can't attack"};
		GameController.instance.uiLibrary.upperTextBubble.showText(satelliteTitle[UnityEngine.Random.Range(0,satelliteTitle.Length)]);
		MusicSoundController.playSound(GameController.instance.soundLibrary.failTap);
	}
	private void Awake(){
		satelliteOriPos = satellite.transform.localPosition;
		radarOriScale = radarCircle.transform.localScale;
		root.SetActive(false);
		line.gameObject.SetActive(false);
		radarReady = false;
	}

	public override void activate(){
		root.SetActive(true);
		base.activate();
		// It is started by name because deactivate stops it with StopCoroutine(string), which only
		// stops coroutines started by name.
		StartCoroutine("startAnimation");
		radarReady = false;
	}

	private IEnumerator startAnimation(){
		satellite.localPosition = satelliteOriPos+new Vector3(0,startHeight,0);
		satellite.DOLocalMove(satelliteOriPos,startDuration);

		// The panel roots start turned half of startAngle each way and each panel the full
		// startAngle, so all of them rotate back to zero together.
		ceilRootPositive.localEulerAngles = new Vector3(0,startAngle/2,0);
		ceilRootNegative.localEulerAngles = new Vector3(0,-startAngle/2,0);
		ceilRootPositive.DOLocalRotate(new Vector3(0,0,0),startDuration);
		ceilRootNegative.DOLocalRotate(new Vector3(0,0,0),startDuration);

		foreach(Transform t in ceilsPositive){
			t.localEulerAngles = new Vector3(0,startAngle,0);
			t.DOLocalRotate(new Vector3(0,0,0),startDuration);
		}

		foreach(Transform t in ceilsNegative){
			t.localEulerAngles = new Vector3(0,-startAngle,0);
			t.DOLocalRotate(new Vector3(0,0,0),startDuration);
		}

		// The ring's tint alpha goes from 0 to 0.5 while the ring grows from half to full scale.
		radarCircle.material.SetColor("_TintColor",new Color(0.5f,0.5f,0.5f,0));
		radarCircle.sharedMaterial.DOColor(new Color(0.5f,0.5f,0.5f,0.5f),"_TintColor",startDuration);

		radarCircle.transform.localScale = radarOriScale*0.5f;
		radarCircle.transform.DOScale(radarOriScale,startDuration);

		yield return new WaitForSeconds(startDuration);
		// Radar dots appear only from here, once the intro has finished.
		radarReady = true;

		float timer = 0;
		while(true){
			yield return null;
			timer+=Time.deltaTime;
			// Both use sin(timer*pi/2), a 4 s cycle: at timer 1 the alpha is 0.6 and the satellite
			// sits 0.5 above its rest position.
			radarCircle.material.SetColor("_TintColor",new Color(0.5f,0.5f,0.5f,0.5f+0.1f*Mathf.Sin(timer*Mathf.PI*0.5f)));
			satellite.localPosition = satelliteOriPos+new Vector3(0,0.5f*Mathf.Sin(timer*Mathf.PI*0.5f),0);
		}
	}

	public override void deactivate(){
		base.deactivate();
		StopCoroutine("startAnimation");
		satellite.DOKill();
		ceilRootPositive.DOKill();
		ceilRootNegative.DOKill();
		radarCircle.transform.DOKill();
		radarCircle.sharedMaterial.DOKill();
		foreach(Transform t in ceilsPositive){
			t.DOKill();
		}
		foreach(Transform t in ceilsNegative){
			t.DOKill();
		}
		root.SetActive(false);
		line.gameObject.SetActive(false);
		radarReady = false;
	}

	void LateUpdate () {
		if(!radarReady){
			return;
		}
		// The list is rebuilt every frame and replaces all particles, so dots follow the crises
		// and vanish when a crisis leaves the list.
		List<ParticleSystem.Particle> particleList = new List<ParticleSystem.Particle>();

		foreach(MonoBehaviour m in GameController.getCrisisList()){
			Transform t = m.GetComponent<Transform>();
			ParticleSystem.Particle p = new ParticleSystem.Particle();


			p.startColor = Color.white;
			p.startSize = particles.main.startSize.Evaluate(0.5f);

			// Each dot lies uiDotHeight along a direction blended from the camera's adjusted up
			// toward the crisis position by uiAngle/180; for 45 that is a quarter of the way.
			p.position = Quaternion.Lerp(
				Quaternion.FromToRotation(Vector3.up,Camera.main.transform.rotation*Quaternion.Euler(cameraLocater.rotation)*Vector3.up),
				Quaternion.FromToRotation(Vector3.up,t.position),
				uiAngle/180)*Vector3.up*uiDotHeight;
			p.startLifetime = p.remainingLifetime = 1;
			particleList.Add(p);
		}
		particles.Clear();
		particles.SetParticles(particleList.ToArray(),particleList.Count);
	}
}
