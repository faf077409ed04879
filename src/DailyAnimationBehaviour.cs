/*
 * Offers a ball this behaviour by weight. addAnimation registers the clip on the ball, and
 * decideAI adds a weighted choice that points at this component. Once chosen, doAction plays the
 * clip by name, waits until the ball's Animation stops playing, and then asks the ball for its
 * next action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyAnimationBehaviour : AdditionalAI
{
	public AnimationClip animation;
	public float weight = 1f;

	//紀錄animation
	public override void addAnimation (CountryBall ball, List<AnimationClip> list)
	{
		list.Add (animation);
	}

	public override void decideAI (CountryBall ball, List<CountryBallBase.RandomChoice> list)
	{
		list.Add (new CountryBallBase.RandomChoice{ data = this, weight = weight });
	}

	public IEnumerator doWork (CountryBall ball)
	{
		ball.GetComponent<Animation> ().Play (animation.name);
		while (ball.GetComponent<Animation> ().isPlaying) {
			yield return null;
		}
		ball.doNextAction ();
	}

	public override Coroutine doAction (CountryBall ball)
	{
		return StartCoroutine (doWork (ball));
	}
}
