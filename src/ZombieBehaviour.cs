/*
 * Drives a ball turned zombie through the AdditionalAI hooks. Start interrupts the ball's current
 * action and plays the transform clip under actionLock. After that, decideAI always offers this
 * behaviour, and doAction either chases the nearest innocent ball or idles for one to three
 * seconds. A chase walks along the globe for up to four seconds. Reaching an innocent ball within
 * 12 units bites it, which calls ZombieApocalypse.createZombie, so the infection spreads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ZombieBehaviour : AdditionalAI {
	public ZombieApocalypse apocalypse;

	public void Start() {
		var ball = GetComponentInParent<CountryBall>();
		// The running action is stopped first so that it cannot go on driving the ball during the
		// transform.
		if (ball.currentCoroutine != null)
			ball.StopCoroutine(ball.currentCoroutine);

		ball.currentCoroutine = ball.StartCoroutine(doTransform(ball));
		GameController.registerCrisis(this);
	}

	private void OnDestroy() {
		GameController.unregisterCrisis(this);
	}

	public override void addAnimation(CountryBall ball, List<AnimationClip> list) {
		list.Add(apocalypse.transformAnimation);
		list.Add(apocalypse.idleAnimation);
		list.Add(apocalypse.walkAnimation);
		list.Add(apocalypse.biteAnimation);
	}

	public override void decideAI(CountryBall ball, List<CountryBallBase.RandomChoice> list) {
		list.Add(new CountryBallBase.RandomChoice
		{
			data = this,
			weight = 1f,
			permission = 1
		});
	}

	public override Coroutine doAction(CountryBall ball) {
		ball.setFace(apocalypse.zombieLook, true);
		var list = CountryBall.getInnocentList();

		// The chase chance runs from 0.4 to 0.65 with the learning offset; an offset of 0.5 gives
		// 0.525.
		if (list.Count > 0 && Random.value < Mathf.Lerp(0.4f, 0.65f, GameController.instance.getLearningOffset())) {
			var nearest = new List<object[]>();
			foreach (var element in list)
				nearest.Add(new object[] { element, Vector3.Distance(element.transform.position, ball.transform.position) });

			// The sort is in ascending distance, so the chase target is the nearest ball.
			nearest.Sort(
				delegate(object[] x, object[] y) {
					return ((float)x[1]).CompareTo((float)y[1]);
				}
			);

			return ball.StartCoroutine(doChase(ball, (CountryBall)nearest[0][0]));
		}

		return ball.StartCoroutine(doIdle(ball));
	}
	public IEnumerator doTransform(CountryBall ball) {
		ball.resetPose();
		ball.actionLock = true;
		Animation anim = ball.GetComponent<Animation>();
		anim.Play(apocalypse.transformAnimation.name);
		while (anim.IsPlaying(apocalypse.transformAnimation.name))
			yield return null;

		ball.actionLock = false;
		ball.doNextAction();
	}
	public IEnumerator doIdle(CountryBall ball) {
		print("doIdle");
		Animation anim = ball.GetComponent<Animation>();
		if(!anim.IsPlaying(apocalypse.idleAnimation.name)) {
			anim.Play(apocalypse.idleAnimation.name);
			// A random start point in the idle clip keeps zombies out of step.
			anim[apocalypse.idleAnimation.name].normalizedTime = Random.value;
		}

		yield return new WaitForSeconds(Random.Range(1f, 3f));
		ball.doNextAction();
	}
	public IEnumerator doChase(CountryBall ball, CountryBall target) {
		print("doChase");
		Animation anim = ball.GetComponent<Animation>();
		anim.Play(apocalypse.walkAnimation.name);
		yield return null;

		float runDuration = 4;
		float timer = 0;
		CountryBall victim = null;

		while(timer < runDuration) {
			if (target == null)
				break;

			// forward
			var globe = Quaternion.FromToRotation(Vector3.up, ball.transform.position);
			// globe turns world up onto the ball's position, so local is the ball's heading in its
			// own surface frame. local2 is the heading toward the target, found by bringing the
			// target's up into that frame and flattening it.
			var local = Quaternion.Inverse(globe) * ball.transform.rotation;
			var globe2 = Quaternion.FromToRotation(Vector3.up, target.transform.position);
			var temp = Quaternion.Inverse(globe) * globe2 * Vector3.up;
			temp.y = 0;
			var local2 = Quaternion.FromToRotation(Vector3.forward, temp);

			// moveDir is the step from rotating the position one degree toward the target. It is
			// used only to judge which balls lie ahead.
			var moveDir = Quaternion.RotateTowards(Quaternion.identity, Quaternion.FromToRotation(globe * Vector3.up, globe2 * Vector3.up), 1) * transform.position - transform.position;

			// find blockage
			bool blocked = false;
			foreach (var country in CountryBall.list) {
				if (ball == this)
					continue;

				// Within 12 units, an innocent ball becomes the victim. Any other ball less than
				// about 78 degrees off the heading (dot above 0.2) ends the chase.
				if (Vector3.Distance(country.transform.position, transform.position) < 12) {
					if (country.isInnocent()) {
						victim = country;
						break;
					} else if (Vector3.Dot((country.transform.position - transform.position).normalized, moveDir.normalized) > 0.2f) {
						blocked = true;
						break;
					}
				}
			}

			// if victim is available, attack it
			if (victim)
				break;

			if (blocked)
				break;

			// move forward
			timer += Time.deltaTime;
			// Each frame the ball moves along the globe toward the target at up to 8 degrees per
			// second and turns its heading at up to 180 degrees per second. It is then placed on
			// the surface at EarthRadius.
			var globeCurrent = Quaternion.RotateTowards(globe, globe2, Time.deltaTime * 8);
			var localCurrent = Quaternion.RotateTowards(local, local2, Time.deltaTime * 180);

			transform.rotation = globeCurrent * localCurrent;
			transform.position = globeCurrent * Vector3.up * MainData.EarthRadius;

			yield return null;
		}
		
		if(victim) {
			transform.rotation = Quaternion.FromToRotation(Vector3.up, ball.transform.position) * CountryBall.faceTo(transform, victim.transform);
			anim.Play(apocalypse.biteAnimation.name);
			MusicSoundController.playSound(apocalypse.attackSFX);

			// The victim is infected 0.3 seconds into the bite, and is checked again because it
			// may have been destroyed or bitten by another zombie during the wait.
			yield return new WaitForSeconds(0.3f);

			if (victim != null && victim.isInnocent())
				apocalypse.createZombie(victim);

			// The next action waits until every clip on the Animation has stopped.
			while (GetComponent<Animation>().isPlaying) {
				yield return null;
			}
		}

		ball.doNextAction();
	}
}
