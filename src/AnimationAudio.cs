/*
 * Passes a given clip on to MusicSoundController.playSound for any caller.
 */
using UnityEngine;

public class AnimationAudio : MonoBehaviour
{
	public void playAudio (AudioClip clip)
	{
		MusicSoundController.playSound (clip);
	}
}
