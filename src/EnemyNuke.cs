/*
 * A nuke tool held by a CountryBall, wired into the ball's AI through the AdditionalAI overrides.
 * While it is held its timer fills, and past waitDuration decideAI offers a throw. doAction then
 * runs doWork, which plays the throw clip, clones this object and launches the clone with
 * throwNuke. The clone flies an arc over the globe in doThrow and explodes at the landing point,
 * damaging balls within effectiveRadius and lowering happiness.
 */
using UnityEngine;
using System.Collections;

public class EnemyNuke : AdditionalAI {
	public AnimationClip throwAnimation;

	public float throwheight = 10;
	public float throwDistance = 90;
	public float throwDuration = 2;

	public float waitDuration = 20;

	public float effectiveRadius = 25;
	public float damage = 5;
	public float happiness = 0.05f;

	public GameObject explosionSource;

	private float timer;
	private bool waitMessage;
	private bool isThrown;

	public string[] speaks = new string[] { "Let's get mad." };
	private bool spoken;

	private void Start() {
		GameController.registerCrisis(this);
	}

	private void OnDestroy() {
		GameController.unregisterCrisis(this);
	}

	private void Update() {
		// Only the held instance counts down. throwNuke sets isThrown on the clone before its
		// first Update, so the clone's timer never moves.
		if (!isThrown) {
			timer += Time.deltaTime * GameController.instance.getLearningLerp(0.1f, 1);
		}

		if(timer > waitDuration - 2 && !spoken) {
			var speakList = new System.Collections.Generic.List<string>();
			speakList.AddRange(speaks);
			var country = GetComponentInParent<CountryBall>();

			print(country.getCountry());
			foreach(var special in country.getCountry().specialSpeeches) {
				if (special.category == "nuke") {
					speakList.Add(special.text);
				}
			}

			GameController.instance.countrySpeak(GetComponentInParent<CountryBall>(), speakList[Random.Range(0, speakList.Count)]);
			spoken = true;
		}
	}

	public override void addAnimation(CountryBall ball, System.Collections.Generic.List<AnimationClip> list) {
		list.Add(throwAnimation);
	}

	public override void decideAI(CountryBall ball, System.Collections.Generic.List<CountryBallBase.RandomChoice> list) {
		// No throw is offered before the wait has passed; after that the choice is added with
		// weight 1 on every call.
		if (timer > waitDuration) {
			list.Add(new CountryBallBase.RandomChoice {
				data = this,
				weight = 1,
				permission = 1
			});
		}
	}

	public override Coroutine doAction(CountryBall ball) {
		return StartCoroutine(doWork(ball));
	}

	public IEnumerator doWork(CountryBall ball) {
		var anim = ball.GetComponent<Animation>();
		anim.Play(throwAnimation.name);

		waitMessage = true;
		// The wait ends when animationMessage is called or when the throw clip stops playing,
		// whichever comes first.
		while (waitMessage && anim.IsPlaying(throwAnimation.name)) {
			yield return null;
		}

		// Instantiate clones the whole GameObject; the clone is the projectile and starts at this
		// tool's pose at unit scale.
		var newNuke = Instantiate<EnemyNuke>(this);
		var shadow = newNuke.gameObject.AddComponent<ShadowObject>();
		shadow.size = 5;
		newNuke.transform.position = transform.position;
		newNuke.transform.rotation = transform.rotation;
		newNuke.transform.localScale = Vector3.one;
		newNuke.throwNuke(ball);
		ball.removeObject(ObjectData.ObjectType.Tool);
		ball.doNextAction();
	}

	public void throwNuke(CountryBall ball) {
		isThrown = true;
		StartCoroutine(doThrow(ball));
	}

	public IEnumerator doThrow(CountryBall ball) {
		var startPosition = transform.position;
		// The globe is centred on the origin, so rotating the position about the ball's right axis
		// moves it around the sphere. Half of throwDistance gives the arc's midpoint and the full
		// amount gives the landing point, 90 degrees round by default.
		var movementCenter = Quaternion.AngleAxis(throwDistance / 2, ball.transform.right) * transform.position;
		var endPosition = Quaternion.AngleAxis(throwDistance / 2, ball.transform.right) * movementCenter;

		movementCenter = movementCenter.normalized * MainData.EarthRadius * 0.8f;
		endPosition = endPosition.normalized * MainData.EarthRadius;
		var spinAxis = Random.rotation * Vector3.forward;
		var timer = 0.0f;

		while (timer < throwDuration) {
			timer += Time.deltaTime;

			// Using Cross(end, start) as the axis turns the start away from the end. Rotating by
			// 360 minus their angle therefore takes the long way round the centre sunk to 0.8 of
			// EarthRadius, which lifts the nuke above the ground before it lands at endPosition.
			var angle = 360 - Vector3.Angle(startPosition - movementCenter, endPosition - movementCenter);
			var normal = Vector3.Cross(endPosition - movementCenter, startPosition - movementCenter);
			transform.position = Quaternion.AngleAxis(angle * timer / throwDuration, normal) * (startPosition - movementCenter) + movementCenter;
			transform.rotation = Quaternion.AngleAxis(Time.deltaTime * 360, spinAxis) * transform.rotation;

			yield return null;
		}


		var gObj = GameObject.Instantiate(explosionSource);
		var up = transform.position;
		gObj.transform.up = up;
		gObj.transform.position = up;
		Destroy(gameObject);

		foreach (var country in CountryBall.list) {
			// Damage is measured from the landing point, and each hit ball is bounced away from
			// the blast.
			if (Vector3.Distance(country.transform.position, endPosition) < effectiveRadius) {
				country.damage(new DamageData
				{
					damage = damage,
					isEnemy = true,
					sender = ball,
					direction = (country.transform.position - transform.position).normalized,
					type = DamageData.DamageType.Bounce
				});
			}
		}

		GameController.instance.happiness -= happiness;
	}

	public void animationMessage(string msg) {
		waitMessage = false;
	}
}
