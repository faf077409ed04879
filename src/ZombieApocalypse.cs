/*
 * Runs a zombie outbreak. Start infects one random living ball that has no RepulsiveObject.
 * createZombie turns a ball into a zombie by adding ZombieBehaviour, and it tracks the zombie in
 * patientList. Update drops destroyed zombies and adds data.score for each. Once none remain, it
 * adds the RepulsiveObject's happinessEarn and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZombieApocalypse : MonoBehaviour {
	public CrisisData data;
	public Texture2D zombieLook;

	public AnimationClip transformAnimation;
	public AnimationClip idleAnimation;
	public AnimationClip walkAnimation;
	public AnimationClip biteAnimation;

	[HideInInspector]
	public List<ZombieBehaviour> patientList;

	public GameObject particleEffect;

	public AudioSource moaningSFX;
	public AudioClip attackSFX;

	private void Start() {
		patientList = new List<ZombieBehaviour>();

		// pick a random contry
		CountryBall firstZombie = null;
		var innocent = new List<CountryBall>();
		foreach(var country in CountryBall.list) {
			if (country.hp > 0 && country.GetComponent<RepulsiveObject>() == null)
				innocent.Add(country);
		}
		// If no ball qualifies, nobody is infected, and the empty patientList ends the outbreak on
		// the first Update.
		if(innocent.Count > 0)
			firstZombie = innocent[Random.Range(0, innocent.Count)];

		// create zombie
		if (firstZombie != null)
			createZombie(firstZombie);

		// play sound
		moaningSFX.volume = MusicSoundController.soundVolume;
		if (moaningSFX.volume > 0) moaningSFX.Play();
	}

	public void createZombie(CountryBall ball) {
		var behaviour = ball.gameObject.AddComponent<ZombieBehaviour>();
		behaviour.apocalypse = this;
		ball.updateAnimation();

		patientList.Add(behaviour);

		// create blood effect
		var effect = Instantiate(particleEffect);
		effect.transform.position = behaviour.transform.position;
		effect.transform.rotation = behaviour.transform.rotation;
	}

	private void Update() {
		for (int i = 0; i < patientList.Count; i++) {
			// Destroyed components compare equal to null in Unity. Stepping i back after RemoveAt
			// keeps the next entry from being skipped; for example, in [A, null, B] B is still
			// checked.
			if (patientList[i] == null) {
				patientList.RemoveAt(i);
				GameController.instance.score += data.score;
				i--;
			}
		}

		if(patientList.Count == 0) {
			var repulsive = GetComponent<RepulsiveObject>();

			GameController.instance.happiness += repulsive.data.happinessEarn;
			Destroy(gameObject);
		}
	}
}
