using UnityEngine;

/// <summary>
/// Music and sound effects of every scene, played from one object kept across scene loads. The
/// volumes (0..1, the settings sliders) are saved in PlayerPrefs.
/// </summary>
public static class MusicSoundController {
	static AudioSource music;
	static AudioSource sound;

	public static float musicVolume {
		get { return PlayerPrefs.GetFloat("musicVolume", 1f); }
		set {
			PlayerPrefs.SetFloat("musicVolume", value);
			init();
		}
	}

	public static float soundVolume {
		get { return PlayerPrefs.GetFloat("soundVolume", 1f); }
		set { PlayerPrefs.SetFloat("soundVolume", value); }
	}

	/// <summary>
	/// Makes the player object if needed and applies the saved music volume.
	/// </summary>
	public static void init() {
		if (!music) {
			GameObject obj = new GameObject("MusicSoundController");
			Object.DontDestroyOnLoad(obj);
			music = obj.AddComponent<AudioSource>();
			music.loop = true;
			sound = obj.AddComponent<AudioSource>();
		}
		music.volume = musicVolume;
	}

	/// <summary>
	/// The clip already playing goes on (GameController asks every frame); null stops the music.
	/// </summary>
	public static void playMusic(AudioClip clip) {
		init();
		if (music.clip == clip && music.isPlaying) {
			return;
		}
		music.clip = clip;
		if (clip) {
			music.Play();
		} else {
			music.Stop();
		}
	}

	public static void playSound(AudioClip clip) {
		init();
		if (clip) {
			sound.PlayOneShot(clip, soundVolume);
		}
	}
}
