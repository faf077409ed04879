using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// AI mod on a CountryBall or its children: adds clips and weighted choices, and runs its action when picked.
/// </summary>
public abstract class AdditionalAI : MonoBehaviour {
	public abstract void addAnimation(CountryBall ball, List<AnimationClip> list);
	public abstract void decideAI(CountryBall ball, List<CountryBallBase.RandomChoice> list);
	public abstract Coroutine doAction(CountryBall ball);
}
