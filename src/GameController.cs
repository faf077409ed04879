/*
 * Runs one round of the globe game as a singleton component, exposed through the static instance
 * field. Start routes pointer events from the drag area to whichever weapon is active. It builds a
 * button per selected weapon and scatters country balls over the sphere, then starts either the
 * tutorial coroutine or spawnEnemies. Each frame, Update drains or restores happiness from the
 * live RepulsiveObject list, spawns coins and replacement countries, and drives the low-happiness
 * alarm; it ends the game when happiness reaches zero or innocent countries run short.
 * spawnEnemies works in rounds, and each round cleared raises solvedSpawns, which drives
 * difficulty. goGameOver stores the results in TempData and then activates the "gameover" scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using GoogleMobileAds.Api;
using System;
using UnityEngine.Advertisements;
using System.Collections;
using UnityEngine.Analytics;

/// <summary>
/// Set in Awake, so other components can reach it from their Start onward; getLearningLerp also
/// reads it rather than this.
/// </summary>
public class GameController : MonoBehaviour {
	public static GameController instance;

	/// <summary>
	/// Inspector-assigned UI references; several of them are templates that get cloned (country
	/// text bubble, health bars).
	/// </summary>
	[System.Serializable]
	public class UILibrary {
		public Text score;
		public HappinessBar happinessBar;
		public UpperPanelTextBubble upperTextBubble;
		public GridLayoutGroup crisisIcons;
		public TutorialPanel tutorialPanel;
		public CountryOnEarthTextBubble countryTextBubbleSource;
		public PausePanel pausePanel;
		public GameObject testPanel;
		public Slider testDifficultySlider;
		public Text testDifficultyText;
		public Graphic losingAlertRed;
		public EventTrigger dragArea;
		public HealthUI healthEnemy;
		public HealthUI healthFriend;
		public GameObject gameOver;
		public Text gameOverMessage;
	}

	/// <summary>
	/// Prefab templates that Start and Update instantiate: countries, coins and weapon buttons.
	/// </summary>
	[System.Serializable]
	public class SourceLibrary {
		public CountryBall countryBall;
		public GameObject coin;
		public BottomWeaponButton weaponButton;
	}

	/// <summary>
	/// Tutorial-only objects, hidden in Start and shown step by step by startTutor.
	/// </summary>
	[System.Serializable]
	public class TutorLibrary {
		public GameObject buttonBlock;
		public LeadingPath leadingPath;
		public CrisisData tutorCrisis;
		public Graphic blackBlock1;
		public EarthObjectMarker arrow;
		public GameObject ring;
	}

	[System.Serializable]
	public class GameLibrary {
		public UpperPanelCountryBall leftBall;
		public UpperPanelCountryBall rightBall;
		public CrisisData[] crisises;
	}

	/// <summary>
	/// Tuning values. spawnPowerValue packs four numbers: x is the base spawn power, y divides
	/// solvedSpawns, and z and w are the Lerp ends applied over each littlePeriod cycle of rounds.
	/// </summary>
	[System.Serializable]
	public class Setting {
		public float HappinessRecover;
		public float regenerateTimer = 10f;
		public int targetCountryNumber = 72;
		public int lowEndingCountryNumber = 20;
		public int instantEndCountryNumber = 20;
		public int spawnDecoration = 30;
		public int spawnGadget = 60;
		public float nukeDepression = 0.05f;
		public float crisisTime = 10f;
		public float coinTime = 20f;
		public Vector4 spawnPowerValue = new Vector4(1f,3f,0.5f,1f);
		public float littlePeriod = 4f;
		public AnimationCurve learningCurve;
		public float learningCurveDuration = 60f;
	}

	[System.Serializable]
	public class SoundLibrary {
		public AudioClip nukeSiren;
		public AudioSource droneFlight;
		public AudioClip musicNormal;
		public AudioClip musicUrgent;
		public AudioClip switchAttack;
		public AudioClip coins;
		public AudioClip music;
		public AudioSource losingAlert;
		public AudioClip failTap;
	}

	public enum GameMode {
		Ready,
		Gaming,
		Pause,
		End
	}

	public UILibrary uiLibrary;
	public SourceLibrary sourceLibrary;
	public TutorLibrary tutorLibrary;
	public GameLibrary gameLibrary;
	public Setting setting;
	public SoundLibrary soundLibrary;
	/// <summary>
	/// Static, so entries outlive this instance; getCrisisList drops destroyed objects before
	/// copying.
	/// </summary>
	static List<MonoBehaviour> crisisRegisterList = new List<MonoBehaviour>();

	public CameraController camera;
	public PlayerWeapon[] weapons;
	/// <summary>
	/// -1 means no weapon is active, and the input forwarders below then ignore events.
	/// </summary>
	int currentWeaponIndex = -1;
	PlayerWeapon[] availableWeapons;
	List < BottomWeaponButton > weaponButtons;
	GameMode gameMode;

	public static void registerCrisis (MonoBehaviour target) {
		crisisRegisterList.Add (target);
	}

	public static void unregisterCrisis (MonoBehaviour target) {
		crisisRegisterList.Remove (target);
	}

	/// <summary>
	/// RemoveAll uses Unity's overloaded null check, so destroyed components are purged as well as
	/// real nulls.
	/// </summary>
	public static MonoBehaviour [] getCrisisList () {
		crisisRegisterList.RemoveAll((item)=>item == null);
		return crisisRegisterList.ToArray ();
	}

	/// <summary>
	/// Maps elapsed game time onto the curve. With the default 60 s duration, 30 s of play
	/// evaluates the curve at 0.5.
	/// </summary>
	public float getLearningOffset() {
		return setting.learningCurve.Evaluate (gameTimer / setting.learningCurveDuration);
	}

	public float getLearningLerp (float a, float b) {
		return Mathf.Lerp(a, b, instance.getLearningOffset ());
	}

	int dragControlType = 0;
	/// <summary>
	/// TempData.startNew runs before any Start, so per-game records begin empty.
	/// </summary>
	void Awake () {
		instance = this;
		TempData.startNew ();
		MusicSoundController.playMusic (soundLibrary.music);
	}

	/// <summary>
	/// Called once after every Awake. Weapon setup must come before switchWeapon(0), and countries
	/// must exist before the tutorial looks for an innocent one.
	/// </summary>
	void Start () {
		if (MainData.everyPlayEnabled) {
			print ("everyplay");
			if (Everyplay.IsSupported () && Everyplay.IsRecordingSupported ()) {
				Everyplay.StartRecording ();
			}
		}

		if (MainData.avatarCountry != null) {
			Analytics.CustomEvent ("start_game",new Dictionary<string, object> {
				{ "avatar", MainData.avatarCountry.name },
				{ "controlType", MainData.controlType.ToString () }
			});
		}

		// Each entry wraps a method in a TriggerEvent and adds it to the drag area's EventTrigger,
		// so Unity's event system calls it on that pointer event.
		EventTrigger.TriggerEvent dragStartTrigger = new EventTrigger.TriggerEvent ();
		dragStartTrigger.AddListener (OnEarthDragStart);
		uiLibrary.dragArea.triggers.Add (new EventTrigger.Entry () {
			callback = dragStartTrigger,
			eventID = EventTriggerType.BeginDrag
		});
		EventTrigger.TriggerEvent dragEndTrigger = new EventTrigger.TriggerEvent ();
		dragEndTrigger.AddListener (OnEarthDragEnd);
		uiLibrary.dragArea.triggers.Add (new EventTrigger.Entry () {
			callback = dragEndTrigger,
			eventID = EventTriggerType.EndDrag
		});
		EventTrigger.TriggerEvent pointerDownTrigger = new EventTrigger.TriggerEvent ();
		pointerDownTrigger.AddListener (OnEarthPointerStart);
		uiLibrary.dragArea.triggers.Add (new EventTrigger.Entry () {
			callback = pointerDownTrigger,
			eventID = EventTriggerType.PointerDown
		});
		EventTrigger.TriggerEvent pointerUpTrigger = new EventTrigger.TriggerEvent ();
		pointerUpTrigger.AddListener (OnEarthPointerEnd);
		uiLibrary.dragArea.triggers.Add (new EventTrigger.Entry () {
			callback = pointerUpTrigger,
			eventID = EventTriggerType.PointerUp
		});
		EventTrigger.TriggerEvent tapTrigger = new EventTrigger.TriggerEvent ();
		tapTrigger.AddListener (OnEarthTap);
		uiLibrary.dragArea.triggers.Add (new EventTrigger.Entry () {
			callback = tapTrigger,
			eventID = EventTriggerType.PointerClick
		});

		// Weapon order follows MainData.weaponSelectedList, and each pick is matched against the
		// scene's weapons by their data asset.
		List<PlayerWeapon> usableWeaponList = new List<PlayerWeapon> ();
		foreach (var weaponData in MainData.weaponSelectedList) {
			for (int j = 0; j < weapons.Length; j++) {
				if (weapons [j].data == weaponData) {
					usableWeaponList.Add (weapons [j]);
				}
			}
		}

		availableWeapons = usableWeaponList.ToArray ();
		// Test mode enables every scene weapon, and sets the button row's width delta and spacing
		// to zero.
		if (testAllWeapons) {
			availableWeapons = weapons;
			Transform parent = sourceLibrary.weaponButton.transform.parent;
			parent.GetComponent<RectTransform> ().sizeDelta = new Vector2 (0f, parent.GetComponent<RectTransform> ().sizeDelta.y);
			parent.GetComponent<HorizontalLayoutGroup> ().spacing = 0f;
		}
		weaponButtons = new List < BottomWeaponButton > ();
		for (int i = 0; i < availableWeapons.Length; i++) {
			BottomWeaponButton newButton = Instantiate (sourceLibrary.weaponButton);
			newButton.target = availableWeapons [i];
			newButton.transform.SetParent (sourceLibrary.weaponButton.transform.parent);
			newButton.transform.localScale = Vector3.one;
			newButton.gameObject.SetActive (true);
			weaponButtons.Add (newButton);
		}
		// Index 0 is the first button, which the tutorial later calls the leftmost one.
		switchWeapon (0);

		uiLibrary.testPanel.SetActive (MainData.testMode);
		uiLibrary.losingAlertRed.enabled = false;
		// Each country is placed at a random point on the sphere and re-rolled until it sits at
		// least 10 units from every other country.
		for (int i = 0; i < setting.targetCountryNumber; i++) {
			CountryBall newCountry = Instantiate (sourceLibrary.countryBall);
			newCountry.transform.parent = transform;
			var isSafeSpawn = true;
			do {
				isSafeSpawn = true;
				newCountry.transform.rotation = UnityEngine.Random.rotation;
				newCountry.transform.position = newCountry.transform.rotation * Vector3.up * MainData.EarthRadius;
				foreach (CountryBall item in CountryBall.list) {
					if (item != newCountry && Vector3.Distance (item.transform.position, newCountry.transform.position) < 10f) {
						isSafeSpawn = false;
						break;
					}
				}
				// These test objects are set inside the retry loop, so they are applied again on
				// every re-roll.
				if (testDecorationSpawn) {
					newCountry.setObject (MainData.decorationList [UnityEngine.Random.Range (0, MainData.decorationList.Count)]);
				}
				if (testToolSpawn) {
					newCountry.setObject (MainData.equipmentList [UnityEngine.Random.Range (0, MainData.equipmentList.Count)]);
				}
			} while (!isSafeSpawn);
			newCountry.setCountry (MainData.countryList [UnityEngine.Random.Range (0, MainData.countryList.Count)]);
		}

		if (uiLibrary.tutorialPanel.gameObject.activeSelf) {
			uiLibrary.tutorialPanel.gameObject.SetActive (false);
		}
		if (MainData.avatarCountry) {
			gameLibrary.rightBall.setCountry (MainData.avatarCountry);
		}
		score = 0;
		happiness = 1f;
		triggerTimer = 0f;
		gameTimer = 0f;

		soundLibrary.droneFlight.volume = MusicSoundController.soundVolume;
		tutorLibrary.blackBlock1.gameObject.SetActive (false);
		tutorLibrary.leadingPath.gameObject.SetActive (false);
		tutorLibrary.ring.SetActive (false);
		// The tutorial ends by starting spawnEnemies itself, so exactly one of the two paths
		// starts it here.
		if (MainData.skipTutor) {
			StartCoroutine ("spawnEnemies");
		} else {
			StartCoroutine ("startTutor");
		}
	}

	/// <summary>
	/// Scripted tutorial with no weapon active and all buttons disabled until the attack step.
	/// Every message is followed by a wait of about its display time.
	/// </summary>
	IEnumerator startTutor () {
		switchWeapon (-1);
		foreach (BottomWeaponButton item in weaponButtons) {
			item.interactable = false;
		}
		tutorLibrary.blackBlock1.gameObject.SetActive (true);
		// A zero-duration fade to 0 first, so the 1 s fade to 0.7 starts from transparent.
		tutorLibrary.blackBlock1.CrossFadeAlpha (0f, 0f, false);
		tutorLibrary.blackBlock1.CrossFadeAlpha (0.7f, 1f, false);
		yield return new WaitForSeconds (1f);
			
		uiLibrary.upperTextBubble.showText ("Hey newbie, I am going to teach you what to do.", false, 8f);
		yield return new WaitForSeconds (8f);
		uiLibrary.upperTextBubble.showText ("First, drag the Earth to move the view.", false, 8f);
		yield return new WaitForSeconds (8f);
		uiLibrary.upperTextBubble.showText ("Let's take a try. Drag the screen to move camera.",false,-1);
		tutorLibrary.blackBlock1.CrossFadeAlpha (0f, 0.5f, false);
		yield return new WaitForSeconds (0.5f);
		tutorLibrary.blackBlock1.gameObject.SetActive (false);
		Quaternion rot = Camera.main.transform.rotation;
		float drag = 0f;
		// Adds up the frame-to-frame camera rotation angle. The step completes only once the total
		// passes 90 degrees and no finger is still touching.
		while (drag < 90f || Input.touchCount != 0) {
			drag += Quaternion.Angle (rot, Camera.main.transform.rotation);
			rot = Camera.main.transform.rotation;
			yield return null;
		}
		uiLibrary.upperTextBubble.showText ("Our goal is to find hazardous country, and \"take care\" of them.", false, 10f);
		yield return new WaitForSeconds (8f);
		uiLibrary.upperTextBubble.showText ("As this is a tutorial, i will find one target for you.", false, 10f);
		yield return new WaitForSeconds (8f);
		// The tutorial crisis is forced onto a random innocent country, so this needs at least one
		// innocent ball to exist.
		List<CountryBall> balls = CountryBall.getInnocentList ();
		CountryBall ball = balls [UnityEngine.Random.Range (0, balls.Count)];
		setCrisis (tutorLibrary.tutorCrisis, ball);
		yield return new WaitForSeconds (0.01f);
		uiLibrary.upperTextBubble.showText ("Follow the path to find the enemy.", false, -1);
		tutorLibrary.leadingPath.gameObject.SetActive (true);
		tutorLibrary.arrow.gameObject.SetActive (true);
		tutorLibrary.arrow.target = ball.transform;
		while (true) {
			Ray hit;
			// Casts the ray through a point just below screen centre against the radius-68 sphere
			// at the origin. The path is redrawn toward the target, and the step ends once the
			// view point is within 10 degrees of the ball.
			if (SphereDetect.raycast (Camera.main.ViewportPointToRay (new Vector3(0.5f,0.4f)), Vector3.zero, 68f, out hit)) {
				tutorLibrary.leadingPath.updateMesh (hit.origin, ball.transform.up);
				if (Vector3.Angle (hit.origin, ball.transform.position) < 10f) {
					break;
				}
			}
			yield return null;
		}
		tutorLibrary.leadingPath.gameObject.SetActive (false);
		uiLibrary.upperTextBubble.showText ("Seems like you find the enemy. good!", false, 8f);
		yield return new WaitForSeconds (8f);
		uiLibrary.upperTextBubble.showText ("Now press the leftest button on bottom to enable attack", false, -1f);
		tutorLibrary.ring.SetActive (true);
		Vector3[] corners = new Vector3[4];
		weaponButtons [0].GetComponent<RectTransform> ().GetWorldCorners (corners);
		// The ring is centred on the first weapon button by averaging its four world corners.
		tutorLibrary.ring.transform.position = (corners [0] + corners [1] + corners [2] + corners [3]) / 4;
		foreach (BottomWeaponButton item in weaponButtons) {
			item.interactable = true;
		}
		// Waits for the player to press any weapon button.
		while (currentWeaponIndex == -1) {
			yield return null;
		}
		int currentType = -1;
		// Runs until the target country is innocent again. The hint reacts only when the chosen
		// weapon changes, and happiness is held at 0.6 or above so the player cannot lose during
		// the tutorial.
		while (!ball.isInnocent ()) {
			if (currentType != currentWeaponIndex) {
				currentType = currentWeaponIndex;
				if (currentWeaponIndex == 0) {
					tutorLibrary.ring.SetActive (false);
					uiLibrary.upperTextBubble.showText ("Tap the enemy to attack him.", false, -1);
				} else {
					tutorLibrary.ring.SetActive (true);
					uiLibrary.upperTextBubble.showText ("urgh no You are supposed to follow my order. Press the leftest button", false, -1);
				}
			}
			if (happiness < 0.6f) {
				happiness = 0.6f;
			}
			yield return null;
		}
		tutorLibrary.arrow.gameObject.SetActive (false);
		tutorLibrary.leadingPath.gameObject.SetActive (false);
		tutorLibrary.ring.SetActive (false);
		// The closing dialogue depends on whether the leftmost weapon was still selected when the
		// target was cleared.
		if (currentWeaponIndex == 0) {
			uiLibrary.upperTextBubble.showText ("Well done.", false, 4f);
			yield return new WaitForSeconds (4f);
			uiLibrary.upperTextBubble.showText ("Rioters are the easiest enemy. You just need to tap them once and they are harmless for others.", false, 10f);
			yield return new WaitForSeconds (10f);
			uiLibrary.upperTextBubble.showText ("But there are some tougher enemies, and you probably need to use more powerful weapons.", false, 10f);
			yield return new WaitForSeconds (10f);
			uiLibrary.upperTextBubble.showText ("Now let's start our work.", false, 4f);
		} else {
			uiLibrary.upperTextBubble.showText ("What the ... Hey ! You should follow my order.", false, 6f);
			yield return new WaitForSeconds (6f);
			uiLibrary.upperTextBubble.showText ("I don't want to teach you anymore. Let's start our work.", false, 6f);
		}
		MainData.skipTutor = true;
		happiness = 1f;
		StartCoroutine ("spawnEnemies");
	}

	CountryBall getCountryNotInView () {
		return null;
	}

	/// <summary>
	/// With no crisis given, it picks uniformly among gameLibrary.crisises, since each weighs 1.
	/// For example, with 4 crises and Random.value 0.6, totalRare is 2.4, which falls to -0.6 on
	/// the third item, so the third is chosen. An empty array leaves the crisis null, and nothing
	/// happens.
	/// </summary>
	void setCrisis (CrisisData currentCrisis = null,CountryBall ball = null) {
		if (currentCrisis == null) {
			float totalRare = 0f;
			foreach (var item in gameLibrary.crisises) {
				totalRare += 1f;
			}
			totalRare *= UnityEngine.Random.value;
			foreach (CrisisData item in gameLibrary.crisises) {
				totalRare -= 1;
				if (totalRare <= 0f) {
					currentCrisis = item;
					break;
				}
			}
		}
		if (currentCrisis != null) {
			// Event crises are instantiated as-is. The attached RepulsiveObject is what Update and
			// spawnEnemies count as an active crisis.
			if (currentCrisis.crisisType == CrisisData.CrisisType.Event) {
				GameObject prefab = currentCrisis.source as GameObject;
				GameObject temp = Instantiate (prefab);
				temp.name = currentCrisis.name;
				RepulsiveObject repel = temp.AddComponent<RepulsiveObject> ();
				repel.data = currentCrisis;
				repel.relative = currentCrisis.source;
			} else if (currentCrisis.crisisType == CrisisData.CrisisType.Character) {
				GameObject prefab = currentCrisis.source as GameObject;
				GameObject temp = Instantiate (prefab);
				temp.name = currentCrisis.name;
				// Places the character at a random point within ±90 degrees around the sphere
				// point in the direction of -camera.position, with its up axis pointing outward.
				Quaternion targetRotation = Quaternion.FromToRotation (Vector3.up, -Camera.main.transform.position) * Quaternion.Euler (UnityEngine.Random.Range (-90f, 90f), UnityEngine.Random.Range (-90f, 90f), 0f);
				Vector3 targetDir = targetRotation * Vector3.up * MainData.EarthRadius;
				temp.transform.position = targetDir;
				temp.transform.up = targetDir.normalized;
				RepulsiveObject repel = temp.AddComponent<RepulsiveObject> ();
				repel.data = currentCrisis;
				repel.relative = currentCrisis.source;
			} else if (currentCrisis.crisisType == CrisisData.CrisisType.CountryAction) {
				// With no ball given, a CountryAction crisis picks a random innocent country; if none is
				// left it spawns nothing, though the tutorial check below still runs.
				if (ball == null) {
					List<CountryBall> list = CountryBall.getInnocentList ();
					if (list.Count > 0) {
						ball = list [UnityEngine.Random.Range (0, list.Count)];
					}
				}
				if (ball != null) {
					var source = currentCrisis.source as ObjectData;
					if (currentCrisis.messages.Length > 0) {
						uiLibrary.upperTextBubble.showText (currentCrisis.messages[UnityEngine.Random.Range (0, currentCrisis.messages.Length)]);
					}
					ball.setObject (source);

					RepulsiveObject repel = ball.gameObject.AddComponent<RepulsiveObject> ();
					repel.data = currentCrisis;
					repel.relative = currentCrisis.source;

				}
			}
			// The crisis instruction panel is shown only the first time each crisis name appears,
			// as recorded in MainData.
			if (!MainData.didShowTutor (currentCrisis.name)) {
				uiLibrary.tutorialPanel.show (currentCrisis.instructionData);
				MainData.markShownTutor (currentCrisis.name);
			}
		}
	}

	/// <summary>
	/// Test hook: spawns the chosen crisis and halts automatic spawning. Stopping by name works
	/// because spawnEnemies was started by name.
	/// </summary>
	public void onTestSpawnEnemy (int num) {
		triggerTimer = -5f;
		setCrisis (gameLibrary.crisises [num]);
		StopCoroutine ("spawnEnemies");
	}

	public float getTimer () {
		return gameTimer;
	}

	public int score;
	[Range (0f, 1f)]
	public float happiness;
	float gameTimer;
	float worldPeaceTimer;
	float triggerTimer;
	float regenerateTimer;
	float coinTimer;
	public int solvedSpawns;
	public bool testDecorationSpawn;
	public bool testToolSpawn;
	public bool testAllWeapons;
	[NonSerialized]
	public float lastCountryKillTime;
	bool isGameOver;
	/// <summary>
	/// Does nothing after goGameOver, so the game-over check cannot fire twice.
	/// </summary>
	void Update () {
		if (isGameOver) {
			return;
		}
		gameTimer += Time.deltaTime;

		bool isPreventSpawning = false;
		bool hasBigBoss = false;
		float dependReduce = 0f;
		// Only the strongest drain counts: dependReduce is the largest reducePerSecond among
		// active crises, not their sum. Any one crisis with preventSpawning blocks country
		// regeneration.
		foreach (RepulsiveObject repel in RepulsiveObject.list) {
			if (repel.data.bigBoss) {
				hasBigBoss = true;
			}
			dependReduce = Mathf.Max(dependReduce,repel.data.reducePerSecond);
			isPreventSpawning |= repel.data.preventSpawning;
		}
		// The drain is scaled by Lerp(0.5, 1, learning offset), so a curve value of 0 halves the
		// loss early on.
		happiness -= dependReduce * Time.deltaTime * Mathf.Lerp(0.5f,1f,getLearningOffset());
		uiLibrary.happinessBar.reducing = dependReduce > 0;
		// Happiness recovers, and peace time is counted, only while no crisis object exists at
		// all.
		if (RepulsiveObject.list.Count == 0) {
			happiness += setting.HappinessRecover * Time.deltaTime;
			worldPeaceTimer += Time.deltaTime;
		}
		happiness = Mathf.Clamp01 (happiness);

		MusicSoundController.playMusic (hasBigBoss ? soundLibrary.musicUrgent : soundLibrary.musicNormal);
		// Subtracting coinTime keeps the leftover time, so coins stay on a steady period, at most
		// one per frame. Each coin sits 3 units above the surface.
		if (setting.coinTime > 0) {
			coinTimer += Time.deltaTime;
			if (coinTimer > setting.coinTime) {
				coinTimer -= setting.coinTime;
				GameObject newObj = Instantiate (sourceLibrary.coin);

				newObj.transform.rotation = UnityEngine.Random.rotation;
				newObj.transform.position = newObj.transform.up * (MainData.EarthRadius + 3f);
			}
		}
		// The timer only loses regenerateTimer on a successful spawn. A blocked spot is retried
		// with a fresh random point on the next frame.
		if (CountryBall.list.Count < setting.targetCountryNumber && !isPreventSpawning) {
			regenerateTimer += Time.deltaTime;

			if (regenerateTimer > setting.regenerateTimer) {
				Quaternion targetRotation = Quaternion.FromToRotation (Vector3.up, -Camera.main.transform.position) * Quaternion.Euler (UnityEngine.Random.Range (-90f, 90f), UnityEngine.Random.Range (-90f, 90f), 0f);
				Vector3 targetDir = targetRotation * Vector3.up * MainData.EarthRadius;
				bool isSafeSpawn = true;
				foreach (CountryBall item in CountryBall.list) {
					if (Vector3.Distance (item.transform.position, targetDir) < 10f) {
						isSafeSpawn = false;
						break;
					}
				}
				if (isSafeSpawn) {
					CountryBall countryBall = Instantiate (sourceLibrary.countryBall);
					countryBall.transform.parent = transform;
					countryBall.transform.rotation = targetRotation;
					countryBall.transform.position = targetDir;
					countryBall.setCountry (MainData.countryList [UnityEngine.Random.Range (0, MainData.countryList.Count)]);
					regenerateTimer -= setting.regenerateTimer;
					// After spawnDecoration cleared rounds, each new country has an 80% chance of
					// a decoration. After spawnGadget rounds, it has an 80% chance of equipment,
					// which is set after any decoration. Non-ball countries draw from their own
					// lists.
					if (testDecorationSpawn || (solvedSpawns > setting.spawnDecoration && (UnityEngine.Random.value < 0.8f))) {
						List<ObjectData> sourceList = countryBall.getCountry ().nonBall ? MainData.decorationListForNotBall : MainData.decorationList;
						if (sourceList.Count > 0) {
							countryBall.setObject (sourceList [UnityEngine.Random.Range (0, sourceList.Count)]);
						}
					}
					if (testToolSpawn || (solvedSpawns > setting.spawnGadget && UnityEngine.Random.value < 0.8f)) {
						List<ObjectData> sourceList = countryBall.getCountry ().nonBall ? MainData.equipmentListForNotBall : MainData.equipmentList;
						if (sourceList.Count > 0) {
							countryBall.setObject (sourceList [UnityEngine.Random.Range (0, sourceList.Count)]);
						}
					}
				}
			}
		}
		// Below 20% happiness the alarm loops and the red overlay pulses. The PingPong input runs
		// from 0 to 2 over one clip length, so alpha rises to 0.6 and falls back once per loop of
		// the sound.
		if (happiness < 0.2f) {
			if (!soundLibrary.losingAlert.isPlaying) {
				soundLibrary.losingAlert.Play ();
			}
			Color nextColor = uiLibrary.losingAlertRed.color;
			if (!uiLibrary.losingAlertRed.enabled) {
				uiLibrary.losingAlertRed.enabled = true;
				nextColor.a = 0f;
			}
			nextColor.a = Mathf.PingPong (soundLibrary.losingAlert.time / soundLibrary.losingAlert.clip.length / 0.5f, 1f) * 0.6f;
			uiLibrary.losingAlertRed.color = nextColor;
		} else {
			if (soundLibrary.losingAlert.isPlaying) {
				soundLibrary.losingAlert.Stop ();
			}
			if (uiLibrary.losingAlertRed.enabled) {
				Color nextColor = uiLibrary.losingAlertRed.color;
				// Fades at 1.2 alpha per second, so a full 0.6 overlay clears in 0.5 s before
				// being disabled.
				nextColor.a = Mathf.MoveTowards (nextColor.a, 0f, Time.deltaTime * 0.6f / 0.5f);
				uiLibrary.losingAlertRed.color = nextColor;
				if (nextColor.a == 0f) {
					uiLibrary.losingAlertRed.enabled = false;
				}
			}
		}
		// Picks the reason for losing. Depression records from the last 30 s are summed, and more
		// than 0.4 means friendly fire. Otherwise, too few innocents gives the population ending,
		// and anything else gives depression. With the default 20 and 20 thresholds, a
		// count-triggered end always takes the population ending unless friendly fire applies.
		if (happiness <= 0f || CountryBall.getInnocentList ().Count < setting.instantEndCountryNumber) {
			float playerDepression = 0f;
			foreach (TempData.PlayerDepression item in TempData.current.playerDepressRecord) {
				if (Time.time - item.time < 30f) {
					playerDepression += item.happiness;
				}
			}
			if (playerDepression > 0.4f) {
				MainData.gameoverType = MainData.GameOverType.PlayerDamageTooMuch;
			}else if(CountryBall.getInnocentList ().Count < setting.lowEndingCountryNumber) {
				MainData.gameoverType = MainData.GameOverType.NotEnoughPopulation;
			}else {
				MainData.gameoverType = MainData.GameOverType.TooDepressive;
			}
			goGameOver ();
		}

		uiLibrary.score.text = score.ToString ("000000");
		uiLibrary.happinessBar.value = happiness;

		// Escape opens the pause panel, or closes it through its own exit handler if it is already
		// open.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (!uiLibrary.pausePanel.gameObject.activeSelf) {
				onPauseTap ();
			}else{
				uiLibrary.pausePanel.onExitTap ();
			}
		}
		// Drone sound is skipped entirely when sound is muted. Its volume follows the most
		// recently listed drone, fading as that drone's normalized time runs toward 1.
		if (MusicSoundController.soundVolume > 0f) {
			if (Drone.list.Count > 0) {
				if (!soundLibrary.droneFlight.isPlaying) {
					soundLibrary.droneFlight.Play ();
				}
				float droneVolume = 1f - Drone.list [Drone.list.Count - 1].getNormalizedTime ();
				soundLibrary.droneFlight.volume = MusicSoundController.soundVolume * droneVolume;
			} else if (soundLibrary.droneFlight.isPlaying) {
				soundLibrary.droneFlight.Stop ();
			}
		}
	}

	/// <summary>
	/// Losing app focus opens the pause panel.
	/// </summary>
	void OnApplicationFocus (bool value) {
		if (!value) {
			onPauseTap ();
		}
	}

	public void setSolvedSpawnsForTest (float value) {
		solvedSpawns = Mathf.RoundToInt (value);
	}

	/// <summary>
	/// Each round computes spawnPower from solvedSpawns. With the defaults at solvedSpawns 6, that
	/// is 1 + 6/3 = 3, times Lerp(0.5, 1, (6 % 4)/4) = 0.75, giving 2.25. Power is floored at 1.
	/// The round then spawns crises, waits until no RepulsiveObject remains, and counts the round
	/// as solved.
	/// </summary>
	IEnumerator spawnEnemies () {
		
		yield return new WaitForSeconds (5f);

		while (true) {
			float spawnPower =  setting.spawnPowerValue.x + solvedSpawns / setting.spawnPowerValue.y;
			spawnPower *= Mathf.Lerp (setting.spawnPowerValue.z, setting.spawnPowerValue.w, (solvedSpawns % setting.littlePeriod) / setting.littlePeriod);
			if (spawnPower < 1) {
				spawnPower = 1f;
			}
			print ("round " + solvedSpawns + " " + spawnPower);
			// Half the time a round takes the sequential branch: one crisis type is chosen by
			// weight and repeated. Crises under level 1.5 weigh 1, and harder ones weigh
			// Clamp01(power - 1.5) × 0.5, so they only enter once power exceeds 1.5.
			if (UnityEngine.Random.value < 0.5f) {
				spawnPower += 0.5f;
				print ("seq " + spawnPower);
				CrisisData currentCrisis = null;
				List<CrisisData> cList = new List<CrisisData> ();
				float weight = 0f;
				foreach (CrisisData item in gameLibrary.crisises) {
						if (item.level < 1.5f) {
							cList.Add (item);
							weight += 1f;
						}else{
							cList.Add (item);
							weight += Mathf.Clamp01(spawnPower - 1.5f) * 0.5f;
						}
				}
				weight *= UnityEngine.Random.value;
				foreach (CrisisData item in cList) {
					// Each entry takes off the weight it added above, so the pick follows the
					// fractional weights.
					weight -= item.level < 1.5f ? 1f : Mathf.Clamp01(spawnPower - 1.5f) * 0.5f;
					if (weight <= 0f) {
						currentCrisis = item;
						break;
					}
				}
				int count = 0;	
				// Spawns the chosen crisis repeatedly until its levels use up spawnPower, capped
				// at 5 spawns. The gap shrinks from 5 s toward 2 s as solvedSpawns approaches 64;
				// at 6 it is about 4.72 s.
				while (spawnPower > 0f) {
					spawnPower -= currentCrisis.level;
					setCrisis (currentCrisis);
					float waitTime = Mathf.Lerp (5f, 2f, (solvedSpawns / 64f));
					yield return new WaitForSeconds (waitTime);
					count++;
					if(count >= 5){
						break;
					}
				}
			} else {
				// The other half of rounds takes the parallel branch. Power is capped at 20, and
				// random crises whose level fits the remaining power are spawned 2 s apart until
				// less than 1 remains.
				if (spawnPower > 20f) {
					spawnPower = 20f;
				}
				print ("par " + spawnPower);
				while (spawnPower >= 1) {
					CrisisData currentCrisis = gameLibrary.crisises [UnityEngine.Random.Range (0, gameLibrary.crisises.Length)];
					if (currentCrisis.level <= spawnPower) {
						setCrisis (currentCrisis);
						spawnPower -= currentCrisis.level;

						yield return null;
						yield return new WaitForSeconds (2f);
					}
				}
			}
			// The round is counted only after every crisis object is gone, followed by a pause
			// that shrinks from 5 s toward 2 s over 100 rounds.
			while (RepulsiveObject.list.Count > 0) {
				yield return null;
			}
			yield return new WaitForSeconds (1f);
			TempData.current.crisisFixedRecord++;
			solvedSpawns++;
			print ("round" + solvedSpawns + " finish");
			yield return new WaitForSeconds (Mathf.Lerp (5f, 2f, (solvedSpawns / 100f)));
			uiLibrary.testDifficultySlider.value = solvedSpawns;
		}			
	}

	/// <summary>
	/// Looks up the weapon's index. A weapon not in availableWeapons yields -1, which leaves no
	/// weapon active.
	/// </summary>
	public void switchWeapon (PlayerWeapon weapon) {
		switchWeapon (System.Array.IndexOf (availableWeapons, weapon));
	}

	/// <summary>
	/// The previous weapon is deactivated before the new one is activated; passing -1 just
	/// deactivates.
	/// </summary>
	public void switchWeapon (int index) {
		if (currentWeaponIndex != -1) {
			availableWeapons [currentWeaponIndex].deactivate ();
		}
		currentWeaponIndex = index;
		if (currentWeaponIndex != -1) {
			availableWeapons [currentWeaponIndex].activate ();
		}
	}

	/// <summary>
	/// These forwarders pass each drag-area event to the active weapon and drop it while none is
	/// active.
	/// </summary>
	public void OnEarthDragStart (BaseEventData baseEvent) {
		if (currentWeaponIndex >= 0) {
			availableWeapons [currentWeaponIndex].onEarthDragStart (baseEvent);
		}
	}

	public void OnEarthDrag (BaseEventData baseEvent) {
		if (currentWeaponIndex >= 0) {
			availableWeapons [currentWeaponIndex].onEarthDrag (baseEvent);
		}
	}

	public void OnEarthDragEnd (BaseEventData baseEvent) {
		if (currentWeaponIndex >= 0) {
			availableWeapons [currentWeaponIndex].onEarthDragEnd (baseEvent);
		}
	}

	public void OnEarthPointerStart (BaseEventData baseEvent) {
		if (currentWeaponIndex >= 0) {
			availableWeapons [currentWeaponIndex].onEarthPointerStart (baseEvent);
		}
	}

	public void OnEarthPointerEnd (BaseEventData baseEvent) {
		if (currentWeaponIndex >= 0) {
			availableWeapons [currentWeaponIndex].onEarthPointerEnd (baseEvent);
		}
	}

	public void OnEarthTap (BaseEventData baseEvent) {
		if (currentWeaponIndex >= 0) {
			availableWeapons [currentWeaponIndex].onEarthTap (baseEvent);
		}
	}

	/// <summary>
	/// Clones the template bubble under the same parent and copies its local transform and size, so
	/// the clone appears exactly where the template sits.
	/// </summary>
	public void countrySpeak(CountryBall ball, string message) {
		CountryOnEarthTextBubble bubble = Instantiate (uiLibrary.countryTextBubbleSource);
		bubble.transform.SetParent(uiLibrary.countryTextBubbleSource.transform.parent);
		bubble.transform.localPosition = uiLibrary.countryTextBubbleSource.transform.localPosition;
		bubble.transform.localRotation = uiLibrary.countryTextBubbleSource.transform.localRotation;
		bubble.transform.localScale = uiLibrary.countryTextBubbleSource.transform.localScale;
		bubble.GetComponent<RectTransform> ().sizeDelta = uiLibrary.countryTextBubbleSource.GetComponent<RectTransform> ().sizeDelta;
		bubble.speak (ball, message);
	}

	public void countrySpeak(Texture icon, string message) {
		CountryOnEarthTextBubble bubble = Instantiate (uiLibrary.countryTextBubbleSource);
		bubble.transform.SetParent(uiLibrary.countryTextBubbleSource.transform.parent);
		bubble.transform.localPosition = uiLibrary.countryTextBubbleSource.transform.localPosition;
		bubble.transform.localRotation = uiLibrary.countryTextBubbleSource.transform.localRotation;
		bubble.transform.localScale = uiLibrary.countryTextBubbleSource.transform.localScale;
		bubble.GetComponent<RectTransform> ().sizeDelta = uiLibrary.countryTextBubbleSource.GetComponent<RectTransform> ().sizeDelta;
		bubble.speak (icon, message);
	}

	/// <summary>
	/// Besides showing the pause panel, this requests a banner ad through AdManager.
	/// </summary>
	public void onPauseTap () {
		uiLibrary.pausePanel.gameObject.SetActive (true);
		AdManager.RequestBanner();
	}

	public void goGameOver () {
		isGameOver = true;
		StartCoroutine ("doGameOver");
	}


	/// <summary>
	/// Loads the scene in the background but holds activation. Because it waits on real time, a
	/// paused time scale does not stall it. The screen stays blank for 1 s, then shows the reason
	/// for about 3 s before the scene switches.
	/// </summary>
	public IEnumerator doGameOver () {
		AsyncOperation sceneLoad = SceneManager.LoadSceneAsync ("gameover");
		sceneLoad.allowSceneActivation = false;

		Analytics.CustomEvent ("game_over",new Dictionary<string, object> {
			{ "happiness", happiness },
			{ "score", score },
			{ "timer", getTimer() }
		});

		TempData.current.scoreRecord = score;
		TempData.current.timeRecord = gameTimer;
		TempData.current.worldPeaceTimeRecord = worldPeaceTimer;
		// Overwrites the per-round increments from spawnEnemies with the final solvedSpawns.
		TempData.current.crisisFixedRecord = solvedSpawns;
		uiLibrary.gameOver.SetActive (true);
		uiLibrary.gameOverMessage.text = string.Empty;
		float time = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - time < 1f) {
			yield return null;
		}
		uiLibrary.gameOverMessage.text = string.Empty;
		time = Time.realtimeSinceStartup;
		if(MainData.gameoverType == MainData.GameOverType.NotEnoughPopulation) {
			uiLibrary.gameOverMessage.text = "Not Enough Population";
		} else if (MainData.gameoverType == MainData.GameOverType.PlayerDamageTooMuch) {
			uiLibrary.gameOverMessage.text = "Too Much Friendly Fire";
		}else if(MainData.gameoverType == MainData.GameOverType.TooDepressive) {
			uiLibrary.gameOverMessage.text = "Too Much Depression";
		} else if (MainData.gameoverType == MainData.GameOverType.Obesity) {
			uiLibrary.gameOverMessage.text = "Heart Attack";
		}
		while (Time.realtimeSinceStartup - time < 3f) {
			yield return null;
		}
		Everyplay.StopRecording ();
		yield return null;
		sceneLoad.allowSceneActivation = true;
	}


	/// <summary>
	/// Stops any Everyplay recording and clears the pending ad request when this controller goes
	/// away.
	/// </summary>
	void OnDestroy () {
		Everyplay.StopRecording ();
		AdManager.clearAdRequest();
	}
	/// <summary>
	/// Editor aid: marks where the screen-centre ray meets the radius-68 sphere.
	/// </summary>
	void OnDrawGizmos(){

        Ray r;
		if(SphereDetect.raycast (Camera.main.ViewportPointToRay (new Vector3 (0.5f, 0.5f)), Vector3.zero, 68f, out r)){
			Gizmos.DrawWireSphere(r.origin,1f);
		}
	}

	/// <summary>
	/// Clones the friendly or enemy health-bar template. init runs only after target and radius are
	/// assigned.
	/// </summary>
	public void setHealthUI (Transform target,float radius = 10f, bool isFriendly = false) {
		HealthUI source = isFriendly ? uiLibrary.healthFriend : uiLibrary.healthEnemy;
		HealthUI bubble = Instantiate (source);
		bubble.target = target;
		bubble.radius = radius;
		bubble.init ();
	}
}
