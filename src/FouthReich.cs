/*
 * Runs a boss enemy built on the ball base that acts through a chain of coroutines, one at a time.
 * Each action ends by calling doNextAction, which stops the tracked coroutine, resets the pose and
 * picks the next action at random by weight, so control keeps looping through currentCoroutine.
 * Health is held by a child RepulsiveObject: damage passes hits to it, makes a jump more likely as
 * the next action and starts goDie when hp runs out. goDie swaps this object for a plain ball set
 * to the germany country. While health remains, Update deals contact damage to nearby balls on
 * every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FouthReich : CountryBallBase, IHittable {
	
	[System.Serializable]
	public class Animations
	{
		public AnimationClip[] idleAnimations;
		public AnimationClip walkAnimation;
		public AnimationClip jumpAnimation;				// use during rotate
		public AnimationClip dieAnimation;
	}
	
	[System.Serializable]
	public class DifficultySetting
	{
		public float walkDamage = 1;
		public float jumpDamage = 5;
	}
	
	public float walkSpeed = 20;
	public float jumpSpeed = 30;
	public float jumpHeight = 15;
	
	/// <summary>
	/// Distance from the landing point within which balls take jumpDamage.
	/// </summary>
	public float jumpHitRange = 30;
	
	public Animations animations;
	
	public DifficultySetting difficultySetting;
	
	[System.NonSerialized]
	public Coroutine currentCoroutine;
	
	public CountryData germany;
	
	// Use this for initialization
	protected override void Awake () {
		base.Awake();
		updateAnimation();
		
		GameController.instance.setHealthUI(transform, 25, false);
	}
	
	void Start()
	{
		GameController.registerCrisis(this);
	}
	
	void OnDestroy()
	{
		GameController.unregisterCrisis(this);
	}
	
	bool onGround = false;
	/// <summary>
	/// Set by any hit that lands; the next doNextAction uses it up and raises the doBigJump weight
	/// from 0.5 to 6.
	/// </summary>
	bool ready2escape = false;
	
	void OnEnable()
	{
		// Every enable starts the action loop again with a wait.
		currentCoroutine = StartCoroutine("doWait");
		GameController.instance.countrySpeak(talkIcon, "Guten Tag");
	}
	
	public GameObject groundEffect;
	public Texture talkIcon;
	
	public void updateAnimation()
	{
		List<AnimationClip> allAnimations = new List<AnimationClip>();
		allAnimations.AddRange(animations.idleAnimations);
		allAnimations.Add(animations.walkAnimation);
		allAnimations.Add(animations.jumpAnimation);
		allAnimations.Add(animations.dieAnimation);
		Animation currentAnimation = GetComponent<Animation>();
		foreach (var item in allAnimations)
		{
			// Clips are registered under their own names so that Play(name) can find them later;
			// walk and jump then play at half speed.
			currentAnimation.AddClip(item, item.name);
		}
		currentAnimation[animations.walkAnimation.name].speed = 0.5f;
		currentAnimation[animations.jumpAnimation.name].speed = 0.5f;
	}
	
	void Update()
	{
		// No contact damage once hp is gone, while the death animation plays.
		if (getHealthRate() <= 0)
			return;
		// The distance check runs every frame, so walkDamage adds up for as long as a ball stays
		// within 12 units; the push direction points from the boss to the ball.
		foreach (var item in CountryBall.list)
		{
			if (Vector3.Distance(item.transform.position, transform.position) < 12)
			{
				// 攻撃
				item.damage(new DamageData {
					sender = this, 
					damage = difficultySetting.walkDamage, 
					isEnemy = true,
					type = DamageData.DamageType.Bounce, 
					direction = (item.transform.position - transform.position).normalized
				});
			}
		}
	}
	
	public void doNextAction()
	{
		// Only one action should run at a time, so the tracked one is stopped before a new one
		// starts.
		if (currentCoroutine != null)
			StopCoroutine(currentCoroutine);
		onGround = true;
		resetPose();
		
		// For example, if the learning lerps return 2 and 1 and no hit was taken, the weights are
		// 2, 0.5, 1, 0.8 and 1, a total of 5.3, so idle is chosen with a chance of 2/5.3.
		List<RandomChoice> list = new List<RandomChoice>();
		list.Add(new RandomChoice() {name = "doIdle",   weight = GameController.instance.getLearningLerp(2, 1)});
		if (ready2escape)
		{
			list.Add(new RandomChoice() {name = "doBigJump",weight = 6});
			ready2escape = false;
		}
		else
		{
			list.Add(new RandomChoice() {name = "doBigJump",weight = 0.5f});
		}
		list.Add(new RandomChoice() {name = "doWait",   weight = GameController.instance.getLearningLerp(1, 0.5f)});
		list.Add(new RandomChoice() {name = "doRotate", weight = 0.8f});
		list.Add(new RandomChoice() {name = "doWander", weight = 1});
		
		// 最大値を取得
		float maxPermission = 0;
		// Only entries at the highest permission stay; none set a permission here, so all are 0
		// and all stay.
		foreach (var item in list)
		{
			if (item.permission > maxPermission)
				maxPermission = item.permission;
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].permission != maxPermission)
			{
				list.RemoveAt(i);
				i--;
			}
		}
		
		// 重みを合計
		float maxWeight = 0;
		foreach (var item in list)
		{
			maxWeight += item.weight;
		}
		float rnd = Random.Range(0f, maxWeight);
		RandomChoice result = null;
		// Subtracts the weights in list order until the draw reaches zero; with the example
		// weights a draw of 2.3 gives 0.3 after idle and -0.2 after the jump, so doBigJump is
		// chosen.
		foreach (var item in list)
		{
			rnd -= item.weight;
			if (rnd <= 0)
			{
				result = item;
				break;
			}
		}
		// Any name that does not match falls back to doWait.
		if (result.name == "doIdle")		currentCoroutine = StartCoroutine("doIdle");
		else if
		   (result.name == "doBigJump")		currentCoroutine = StartCoroutine("doBigJump");
		else if
		   (result.name == "doRotate")		currentCoroutine = StartCoroutine("doRotate");
		else if
		   (result.name == "doWander")		currentCoroutine = StartCoroutine("doWander");
		else 								currentCoroutine = StartCoroutine("doWait");
	}
	
	IEnumerator doWait()
	{
		// Waits between 0.5 and 1.2 seconds, scaled by a factor that goes from 3 down to 1 as the
		// learning offset goes from 0 to 1; at offset 0 the wait is 1.5 to 3.6 seconds.
		yield return new WaitForSeconds(Random.Range(0.5f, 1.2f) * Mathf.Lerp(3, 1, GameController.instance.getLearningOffset()));
		
		doNextAction();
	}
	
	IEnumerator doIdle()
	{
		// Plays one random idle clip, waits until it ends and one more frame, then moves on.
		GetComponent<Animation>().Play(animations.idleAnimations[Random.Range(0, animations.idleAnimations.Length)].name);
		while (GetComponent<Animation>().isPlaying)
			yield return null;
		yield return null;
		
		doNextAction();
	}
	
	IEnumerator doBigJump()
	{
		GetComponent<Animation>().Stop();
		
		onGround = false;
		
		// The boss stands on a sphere around the origin: globe turns up to point at the current
		// position, and local is the heading within that surface frame.
		Quaternion globe = Quaternion.FromToRotation(Vector3.up, transform.position);
		Quaternion local = Quaternion.Inverse(globe) * transform.rotation;
		
		// Tilts up to 90 degrees on x and z to choose a landing point; local2 faces along the
		// travel direction, flattened onto the horizontal plane.
		Quaternion rnd = Quaternion.Euler(Random.Range(-90, 90f), 0, Random.Range(-90, 90f));
		
		Quaternion globe2 = globe * rnd;
		Vector3 temp = rnd * Vector3.up;
		temp.y = 0;
		Quaternion local2 = Quaternion.FromToRotation(Vector3.forward, temp);
		
		// The time scales with the arc angle, e.g. 60 degrees at jumpSpeed 30 gives 2 seconds and
		// a height of 30.
		float duration = Quaternion.Angle(Quaternion.identity, rnd) / jumpSpeed;
		
		float timer = 0;
		float height = duration * jumpHeight;
		
		while (timer < duration)
		{
			timer += Time.deltaTime;
			Quaternion globeCurrent = Quaternion.Lerp(globe, globe2, timer/ duration);
			// The heading turns during the first 0.5 seconds, after which Lerp holds it at local2.
			Quaternion localCurrent = Quaternion.Lerp(local, local2, timer/ 0.5f);
			transform.rotation = globeCurrent * localCurrent;
			// The sine term is 0 at takeoff and at landing and reaches the full height halfway
			// through.
			transform.position = globeCurrent * Vector3.up * (MainData.EarthRadius + Mathf.Sin(Mathf.PI * timer/ duration) * height);
			
			yield return null;
		}
		
		foreach (var item in CountryBall.list)
		{
			if (Vector3.Distance(item.transform.position, transform.position) < jumpHitRange)
			{
				// 攻撃
				item.damage(new DamageData {
					sender = this, 
					damage = difficultySetting.jumpDamage, 
					isEnemy = true,
					type = DamageData.DamageType.Bounce, 
					direction = (item.transform.position - transform.position).normalized
				});
			}
		}
		
		// A ground effect is spawned where the boss lands, facing the same way as the boss.
		GameObject gObj = Instantiate(groundEffect);
		gObj.transform.position = transform.position;
		gObj.transform.rotation = transform.rotation;
		
		yield return null;
		onGround = true;
		doNextAction();
	}
	
	IEnumerator doRotate()
	{
		GetComponent<Animation>().Play(animations.jumpAnimation.name);
		float time = animations.jumpAnimation.length;
		Quaternion target = transform.rotation * Quaternion.Euler(0, Random.Range(0f, 360f), 0);
		// The rotation speed is recomputed each frame from the remaining time, so the turn ends as
		// the clip's length runs out.
		float speed = Quaternion.Angle(target, transform.rotation);
		while (time > 0)
		{
			time -= Time.deltaTime;
			transform.rotation = Quaternion.RotateTowards(transform.rotation, target, speed/time * Time.deltaTime);
			yield return null;
		}
		
		// Wait until animation ends.
		while (GetComponent<Animation>().isPlaying)
			yield return null;
		
		doNextAction();
	}
	
	IEnumerator doWander()
	{
		// Waits one frame before the walk starts.
		yield return null;
		
		GetComponent<Animation>().Play(animations.walkAnimation.name);
		
		Quaternion globe = Quaternion.FromToRotation(Vector3.up, transform.position);
		Quaternion local = Quaternion.Inverse(globe) * transform.rotation;
		
		Quaternion rnd = Quaternion.Euler(Random.Range(-90, 90f), 0, Random.Range(-90, 90f));
		
		Quaternion globe2 = globe * rnd;
		Vector3 temp = rnd * Vector3.up;
		temp.y = 0;
		Quaternion local2 = Quaternion.FromToRotation(Vector3.forward, temp);
		
		float duration = Quaternion.Angle(Quaternion.identity, rnd) / walkSpeed;
		
		float timer = 0;

		while (timer < duration)
		{
			timer += Time.deltaTime;
			Quaternion globeCurrent = Quaternion.Lerp(globe, globe2, timer/ duration);
			Quaternion localCurrent = Quaternion.Lerp(local, local2, timer/ 0.5f);
			transform.rotation = globeCurrent * localCurrent;
			// Without any height term, the walk keeps the boss at EarthRadius the whole way.
			transform.position = globeCurrent * Vector3.up * MainData.EarthRadius;
			
			yield return null;
		}
		
		// 歩き終わったら間隔空けずに次の行動
		doNextAction();
	}
	
	IEnumerator doShock()
	{
		// Started straight from damage on electric hits: for 10 seconds the yaw jitters by up to
		// 10 degrees either way around the rotation held when it began.
		float time = 10;
		
		Quaternion rotCache = transform.rotation;
		
		while (time > 0)
		{
			time -= Time.deltaTime;
			
			yield return null;
			transform.rotation = rotCache * Quaternion.Euler(0, Random.Range(-10f, 10f), 0);
		}
		
		yield return null;
		doNextAction();
	}
	
	public void damage(DamageData damageData)
	{
		RepulsiveObject repulsiveObject = GetComponentInChildren<RepulsiveObject>();
		// Once hp is gone, further hits are ignored, so goDie starts only once.
		if (repulsiveObject && repulsiveObject.hp > 0)
		{
			repulsiveObject.damage(damageData.damage);
			
			if (damageData.type == DamageData.DamageType.Electric)
			{
				Animation animation = GetComponent<Animation>();
				animation.Stop();
				if (currentCoroutine != null)
					StopCoroutine(currentCoroutine);
				currentCoroutine = StartCoroutine(doShock());
			}
			
			FlashEffect.create(gameObject, 0.5f);
			
			if (repulsiveObject.hp <= 0)
			{
				StartCoroutine("goDie");
			}
			ready2escape = true;
		}
	}

	IEnumerator goDie()
	{
		if (currentCoroutine != null)
			StopCoroutine(currentCoroutine);

		GetComponent<Animation>().Play (animations.dieAnimation.name);

		while (GetComponent<Animation>().isPlaying)
			yield return null;
		
		yield return new WaitForSeconds(1);

		Instantiate(Resources.Load("Prefabs/Smoke"), transform.position + transform.up * 4, Quaternion.identity);
		
		// The replacement ball is put on the surface at EarthRadius with the same rotation and
		// placed under the controller; destroying this object then runs OnDestroy, which
		// unregisters it.
		CountryBall country = Instantiate(Resources.Load<CountryBall>("Prefabs/CountryBall"));
		country.setCountry(germany);
		country.transform.position = transform.position.normalized * MainData.EarthRadius;
		country.transform.rotation = transform.rotation;
		country.transform.SetParent(GameController.instance.transform);
		country.GetComponent<ShadowObject>().size = 12;
		Destroy(gameObject);
	}
	
	// get remain health. this is used by progress bar.
	public float getHealthRate()
	{
		RepulsiveObject repulsiveObject = GetComponentInChildren<RepulsiveObject>();
		if (repulsiveObject == null)
			return 0;
		// Returns hp as a fraction of its maximum; with no child holder it returns 0, which also
		// turns off the contact damage in Update.
		return repulsiveObject.hp / repulsiveObject.data.hp;
	}
	
}
