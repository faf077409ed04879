/*
 * Counts down a bomb-vest crisis on the CountryBall it sits under, and is registered with
 * GameController as a crisis between Start and OnDestroy. Update advances the timer and has the
 * country shout a line two seconds before the end. When the time is up it detonates: other balls
 * nearby take damage, the wearer dies and world happiness drops.
 */
using UnityEngine;

public class BombVest : MonoBehaviour {
	public float waitTime = 15;
	public string[] messages;
	public float happiness = 0.08f;

	public float damage = 5;
	public GameObject explosionVF;
	public float radius = 18;

	public string[] speaks = new string[] { "Deus vult!", "Allahu akbar!", "hail Hydra!", "For the Motherland" };

	private float timer;
	private bool spoken;

	private void Start() {
		GameController.registerCrisis(this);
	}

	private void OnDestroy() {
		GameController.unregisterCrisis(this);
	}

	private void Update() {
		// Time is scaled by GameController.getLearningLerp(0.1f, 1). A factor of 0.1 would stretch
		// the default 15 seconds to 150.
		timer += Time.deltaTime * GameController.instance.getLearningLerp(0.1f, 1);

		// spoken limits the shout to one, two seconds before detonation.
		if (timer > waitTime - 2 && !spoken) {
			var speakList = new System.Collections.Generic.List<string>();
			speakList.AddRange(speaks);
			var country = GetComponentInParent<CountryBall>();

			print(country.getCountry());
			// Lines of the wearer's country with category "bomb_vest" join the default pool, so
			// each is as likely to be picked as a default line.
			foreach (var special in country.getCountry().specialSpeeches) {
				if (special.category == "bomb_vest") {
					speakList.Add(special.text);
				}
			}

			GameController.instance.countrySpeak(GetComponentInParent<CountryBall>(), speakList[Random.Range(0, speakList.Count)]);
			spoken = true;
		}

		if (timer > waitTime) {
			GameController.instance.uiLibrary.upperTextBubble.showText(messages[Random.Range(0, messages.Length)], false);

			var country = GetComponentInParent<CountryBall>();

			// The blast skips the wearer; every other ball within radius takes damage with the
			// wearer as sender.
			foreach (var node in CountryBall.list) {
				if (country != node && Vector3.Distance(country.transform.position, node.transform.position) < radius) {
					node.damage(
						new DamageData {
							damage = damage,
							sender = country,
							isEnemy = true
						}
					);
				}
			}

			Instantiate<GameObject>(explosionVF, country.transform.position, country.transform.rotation);
			country.die();
			GameController.instance.happiness -= happiness;
			Destroy(GetComponentInParent<RepulsiveObject>());
		}
	}
}
