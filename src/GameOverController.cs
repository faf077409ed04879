/*
 * Plays one game-over cutscene and then shows a result panel. The cutscene is chosen from
 * MainData.gameoverType, or, if that type matches no case, from whichever cutscene root was left
 * active in the scene. Awake banks the run's records from TempData into MainData and pays out
 * coins, unless the scene is only a preview. Each cutscene coroutine hides every root, shows its
 * own, steps through its speech lines on a click or a timeout, and ends in showResult. The running
 * coroutine is kept in current so that Escape can skip to the results; in preview, showResult
 * unloads the scene and calls the fallback instead.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Lives for one visit to the game-over scene; the serializable groups below hold each cutscene's
/// scene objects and texts.
/// </summary>
public class GameOverController : MonoBehaviour
{
	/// <summary>
	/// Two-shot cutscene: speech1 plays in textBubble1 under camera1, then speech2 plays in
	/// textBubble2 under camera2.
	/// </summary>
	[System.Serializable]
	public class GameOverUNJudge
	{
		public GameObject root;
		public Camera camera1;
		public Camera camera2;
		public GameObject textBubble1;
		public GameObject textBubble2;
		public CountryBallBackground player;
		public string[] speech1;
		public string[] speech2;
	}
	/// <summary>
	/// Tracking cutscene: the camera glides from cameraPos1 to cameraPos2 over duration seconds
	/// while the door rolls in from doorStartX and the speech lines fill textField.
	/// </summary>
	[System.Serializable]
	public class GameOverVault
	{
		public GameObject root;
		public Camera camera;
		public Text textField;
		public CountryBallBackground player;
		public string[] speech;
		/// <summary>
		/// This is the total length of the cutscene, and it is also split evenly into the pauses
		/// between lines, so more lines give shorter pauses.
		/// </summary>
		public float duration = 10f;
		public Vector3 cameraPos1;
		public Vector3 cameraPos2;
		public Transform door;
		public float doorStartX;
		/// <summary>
		/// doorMoveTime is the delay before the door starts rolling; doorMoveDuration is how long
		/// the roll takes.
		/// </summary>
		public float doorMoveTime = 1f;
		public float doorMoveDuration = 1f;
	}
	/// <summary>
	/// Cutscene whose speech entries are routed by a "&lt;a&gt;", "&lt;b&gt;" or "&lt;fade&gt;"
	/// prefix.
	/// </summary>
	[System.Serializable]
	public class GameOverNoMan
	{
		public GameObject root;
		public Camera camera;
		public Image fade;
		public GameObject textBubble1;
		public GameObject textBubble2;
		public CountryBallBackground player;
		/// <summary>
		/// Appended to the player's renderer materials while this cutscene plays.
		/// </summary>
		public Material knotMaterial;
		public string[] speech;
	}
	[System.Serializable]
	public class ResultPanel
	{
		public GameObject root;
		public Text score;
		public Text solved;
		public Text timer;
		public Text coin;
		public Text extraCoin;
		/// <summary>
		/// Disabled in Awake when previewing, when there is no run data, or when Everyplay is
		/// turned off.
		/// </summary>
		public UnityEngine.UI.Button movieButton;
	}
	[System.Serializable]
	public class SoundLibrary
	{
		public AudioClip talk;
		public AudioClip music;
	}

	public GameOverUNJudge gameOverUNJudge;
	public GameOverVault gameOverVault;
	public GameOverNoMan gameOverNoMan;
	public ObesityEnding gameOverObesity;
	public ResultPanel resultPanel;
	public SoundLibrary soundLibrary;

	/// <summary>
	/// The running cutscene coroutine, or null; Update reads it to decide whether Escape skips
	/// ahead or leaves. The obesity ending does not set it.
	/// </summary>
	private Coroutine current;

	/// <summary>
	/// Flat bonus added to every non-preview payout and also shown in the result panel.
	/// </summary>
	public int extraCoin = 20;

	private void Awake ()
	{
		// Only a real run with recorded data pays out. Example: coinRecord 35 and scoreRecord 1250
		// earn 35 + 20 + floor(12.5) = 67 coins.
		if (!MainData.gameoverPreview && TempData.current != null) {
			// 持続値を反映
			TempData.current.pushValueToMain();
			// コイン増加
			MainData.earnCoin(TempData.current.coinRecord + extraCoin + Mathf.FloorToInt (TempData.current.scoreRecord / 100f));
			// Everyplay にデータを送信
			Everyplay.SetMetadata (new Dictionary<string, object> () {
				{ "time", TempData.current.timeRecord },
				{ "score", TempData.current.scoreRecord }
			});
		} else {
			resultPanel.movieButton.interactable = false;
		}

		if (!MainData.everyPlayEnabled) {
			resultPanel.movieButton.interactable = false;
		}

		// Stays hidden until showResult, so the cutscene has the screen first.
		resultPanel.root.SetActive(false);


		if (!MainData.gameoverPreview) {
			Resources.UnloadUnusedAssets ();
		}

		MusicSoundController.playMusic (soundLibrary.music);

		// The game-over type's name is passed as the unlock key.
		MainData.unlockContent (MainData.gameoverType.ToString ());

		// The game-over type picks the cutscene; any other type falls back to the first cutscene
		// root found active in the scene.
		if (MainData.gameoverType == MainData.GameOverType.NotEnoughPopulation) {
			current = StartCoroutine ("startGameOverNoMan");
		} else if (MainData.gameoverType == MainData.GameOverType.PlayerDamageTooMuch) {
			current = StartCoroutine ("startGameOverUNJudge");
		} else if (MainData.gameoverType == MainData.GameOverType.TooDepressive) {
			current = StartCoroutine ("startGameOverVault");
		} else if (MainData.gameoverType == MainData.GameOverType.Obesity) {
			gameOverObesity.startAnimation (this);
		} else if (gameOverNoMan.root.activeSelf) {
			current = StartCoroutine ("startGameOverNoMan");
		} else if (gameOverUNJudge.root.activeSelf) {
			current = StartCoroutine ("startGameOverUNJudge");
		} else if (gameOverVault.root.activeSelf) {
			current = StartCoroutine ("startGameOverVault");
		} else if (gameOverObesity.gameObject.activeSelf) {
			gameOverUNJudge.root.SetActive (false);
			gameOverNoMan.root.SetActive (false);
			gameOverVault.root.SetActive (false);
			gameOverObesity.startAnimation (this);
		}
	}

	private void Update ()
	{
		// Escape during a running cutscene stops it and jumps to the results; when nothing is
		// running, it leaves for the menu.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (current != null) {
				StopCoroutine (current);
				showResult ();
				current = null;
			} else {
				onBackButtonTap ();
			}
		}
	}

	private IEnumerator startGameOverUNJudge ()
	{
		// A set avatar replaces the player's country; otherwise the country placed in the scene
		// stays.
		if (MainData.avatarCountry) {
			gameOverUNJudge.player.country = MainData.avatarCountry;
		}

		// Every root is hidden before this one is shown, so only one cutscene is visible even if
		// several were left active.
		gameOverUNJudge.root.SetActive (false);
		gameOverNoMan.root.SetActive (false);
		gameOverVault.root.SetActive (false);
		gameOverObesity.gameObject.SetActive (false);
		gameOverUNJudge.root.SetActive (true);

		gameOverUNJudge.textBubble1.SetActive (false);
		gameOverUNJudge.textBubble2.SetActive (false);
		gameOverUNJudge.camera1.gameObject.SetActive (true);
		gameOverUNJudge.camera2.gameObject.SetActive (false);

		yield return new WaitForSeconds (1f);


		gameOverUNJudge.textBubble1.SetActive (true);

		foreach (string item in gameOverUNJudge.speech1) {
			MusicSoundController.playSound (soundLibrary.talk);
			gameOverUNJudge.textBubble1.GetComponentInChildren<Text> ().text = item;

			// Each line stays up for at most 4 real-time seconds, read from realtimeSinceStartup
			// so time scale cannot stretch it, or until a click.
			float timer = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup - timer < 4f && !Input.GetMouseButtonDown (0)) {
				yield return null;
			}

			// GetMouseButtonDown stays true for the whole frame, so without this frame the click
			// that ended one line would also skip the next.
			yield return null;
		}

		gameOverUNJudge.textBubble1.SetActive (false);
		gameOverUNJudge.textBubble2.SetActive (true);
		gameOverUNJudge.camera1.gameObject.SetActive (false);
		gameOverUNJudge.camera2.gameObject.SetActive (true);

		foreach (string item in gameOverUNJudge.speech2) {
			MusicSoundController.playSound (soundLibrary.talk);
			gameOverUNJudge.textBubble2.GetComponentInChildren<Text> ().text = item;

			float timer = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup - timer < 4f && !Input.GetMouseButtonDown (0)) {
				yield return null;
			}

			yield return null;
		}

		showResult ();
	}

	private IEnumerator startGameOverVault ()
	{
		// Cleared first so that no text shows until the first pause ends.
		gameOverVault.textField.text = string.Empty;

		if (MainData.avatarCountry) {
			gameOverVault.player.country = MainData.avatarCountry;
		}

		gameOverUNJudge.root.SetActive (false);
		gameOverNoMan.root.SetActive (false);
		gameOverVault.root.SetActive (false);
		gameOverObesity.gameObject.SetActive (false);
		gameOverVault.root.SetActive (true);


		// The camera tween runs linearly for duration, the same span the speech loop is timed to.
		gameOverVault.camera.transform.position = gameOverVault.cameraPos1;
		gameOverVault.camera.transform.DOMove (gameOverVault.cameraPos2, gameOverVault.duration).SetEase (Ease.Linear).OnComplete (() => {
		});

		Vector3 doorSize = gameOverVault.door.GetComponent<MeshRenderer>().bounds.size;
		Vector3 doorPos = gameOverVault.door.position;
		// The door starts shifted by doorStartX along x and tweens back to its placed position
		// after doorMoveTime.
		gameOverVault.door.position += new Vector3 (gameOverVault.doorStartX, 0f, 0f);
		gameOverVault.door.DOMove (doorPos, gameOverVault.doorMoveDuration).SetDelay (gameOverVault.doorMoveTime).SetEase (Ease.Linear);

		// The starting roll is one full turn per circumference travelled, using the door's height
		// as the diameter. A door 2 units tall starting 6.28 units away starts at about -360
		// degrees and unrolls to 0 as it arrives.
		float doorRoll = -360f * gameOverVault.doorStartX / (doorSize.y / 2f* Mathf.PI * 2f);
		DOTween.To (() => {
			return doorRoll;
		}, x => {
			doorRoll = x;
			gameOverVault.door.localEulerAngles = new Vector3(0f, 0f, doorRoll);
		}, 0f, gameOverVault.doorMoveDuration).SetDelay (gameOverVault.doorMoveTime).SetEase (Ease.Linear).OnComplete (() => {
			// After the roll, the door slides along z by its own depth over 3 seconds.
			gameOverVault.door.DOMoveZ(gameOverVault.door.position.z + doorSize.z, 3f).SetDelay(0.5f).SetEase(Ease.Linear);
		});


		yield return null;

		// The loop runs speech.Length + 1 times. Each pass waits duration / (Length + 1) seconds
		// of scaled time, or until a click, then shows the next line; the last pass opens the
		// results. With 4 lines and a duration of 10, each pause is 2 seconds.
		for (int i=0; i<= gameOverVault.speech.Length; i++)
		{
			float timer = gameOverVault.duration / (gameOverVault.speech.Length + 1);
			while (timer > 0f && !Input.GetMouseButtonDown(0)) {
				timer -= Time.deltaTime;
				yield return null;
			}

			if (i == gameOverVault.speech.Length) {
				showResult ();
			} else {
				gameOverVault.textField.text = gameOverVault.speech [i];
				// The same one-frame gap as in the other cutscenes, so one click skips only one
				// pause.
				yield return null;
			}
		}
	}

	private IEnumerator startGameOverNoMan()
	{
		gameOverUNJudge.root.SetActive (false);
		gameOverNoMan.root.SetActive (false);
		gameOverVault.root.SetActive (false);
		gameOverObesity.gameObject.SetActive (false);
		gameOverNoMan.root.SetActive (true);

		gameOverNoMan.textBubble1.SetActive (false);
		gameOverNoMan.textBubble2.SetActive (false);

		if (MainData.avatarCountry) {
			gameOverNoMan.player.setCountry(MainData.avatarCountry);
		}

		yield return null;

		{
			// The new array adds knotMaterial as an extra material slot on the player's renderer.
			// It must be assigned back, because sharedMaterials hands out a copy.
			List<Material> materials = new List<Material> ();
			materials.AddRange (gameOverNoMan.player.renderer.sharedMaterials);
			materials.Add (gameOverNoMan.knotMaterial);
			gameOverNoMan.player.renderer.sharedMaterials = materials.ToArray ();

		}

		yield return new WaitForSeconds (1f);

		// Entries are dispatched by their prefix, which is stripped before display; an entry with
		// none of the three prefixes is passed over with no delay.
		foreach (string item in gameOverNoMan.speech) {
			if (item.StartsWith("<a>")) {
				MusicSoundController.playSound (soundLibrary.talk);
				gameOverNoMan.textBubble1.SetActive (true);
				gameOverNoMan.textBubble2.SetActive (false);
				gameOverNoMan.textBubble1.GetComponentInChildren<Text>().text = item.Replace ("<a>", string.Empty);

				float timer = Time.realtimeSinceStartup;
				while (Time.realtimeSinceStartup - timer < 4f && !Input.GetMouseButtonDown (0)) {
					yield return null;
				}

				yield return null;
			}

			if (item.StartsWith("<b>")) {
				MusicSoundController.playSound (soundLibrary.talk);
				gameOverNoMan.textBubble1.SetActive (false);
				gameOverNoMan.textBubble2.SetActive (true);
				gameOverNoMan.textBubble2.GetComponentInChildren<Text>().text = item.Replace ("<b>", string.Empty);

				float timer = Time.realtimeSinceStartup;
				while (Time.realtimeSinceStartup - timer < 4f && !Input.GetMouseButtonDown (0)) {
					yield return null;
				}

				yield return null;
			}

			if (item.StartsWith ("<fade>")) {
				gameOverNoMan.textBubble1.SetActive (false);
				gameOverNoMan.textBubble2.SetActive (false);

				// The overlay fades out over 2 seconds while ignoring time scale; the waits let
				// the fade finish before the overlay is switched off, then hold one more second.
				gameOverNoMan.fade.CrossFadeAlpha (0f, 2f, true);
				yield return new WaitForSeconds (2f);
				gameOverNoMan.fade.gameObject.SetActive (false);
				yield return new WaitForSeconds (1f);
			}
		}

		gameOverNoMan.textBubble1.SetActive (false);
		gameOverNoMan.textBubble2.SetActive (false);
		showResult ();
	}

	/// <summary>
	/// Ends a cutscene. In preview it unloads the scene and hands control back through
	/// gameoverPreviewFallback; otherwise it shows the result panel filled from TempData.
	/// </summary>
	public void showResult ()
	{
		// The cutscene is over, so the next Escape goes back to the menu.
		current = null;

		if (MainData.gameoverPreview) {
			MainData.gameoverPreview = false;
			Application.UnloadLevel("gameover");
			if (MainData.gameoverPreviewFallback != null){
				MainData.gameoverPreviewFallback();
			}
		} else {
			if (Random.value < 0.4f) {
			}

			resultPanel.root.SetActive(true);

			if (TempData.current != null) {
				resultPanel.score.text = TempData.current.scoreRecord.ToString();
				resultPanel.timer.text = Mathf.RoundToInt (TempData.current.timeRecord) + "sec";
				resultPanel.solved.text = TempData.current.crisisFixedRecord.ToString();
				resultPanel.coin.text = TempData.current.coinRecord.ToString();
				// The extraCoin label's own text is the format template: {0} gets the flat bonus
				// and {1} the score bonus, for example 20 and 12 for a score of 1250.
				resultPanel.extraCoin.text = string.Format(resultPanel.extraCoin.text, extraCoin.ToString (), Mathf.Floor (TempData.current.scoreRecord / 100f).ToString());
			}
		}
	}

	public void onMovieButtonTap ()
	{
		Everyplay.PlayLastRecording ();
	}

	public void onBackButtonTap ()
	{
		// Escape during the obesity preview comes here: the preview ends too.
		MainData.gameoverPreview = false;
		Application.LoadLevel ("menu");
	}

	/// <summary>
	/// In the editor, draws the vault camera's path and the door's start offset while that
	/// cutscene's root is active.
	/// </summary>
	void OnDrawGizmos ()
	{
		if(gameOverVault.root.activeSelf){
			Gizmos.DrawLine(gameOverVault.cameraPos1, gameOverVault.cameraPos2);
			Gizmos.DrawLine(gameOverVault.door.position, gameOverVault.door.position + new Vector3(gameOverVault.doorStartX, 0f, 0f));
		}
	}
}
