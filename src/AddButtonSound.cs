/*
 * Plays one shared sound whenever any UI button found under this object at start-up is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddButtonSound : MonoBehaviour {

    public AudioClip sound;

    void Start()
    {
        // Only buttons present in the hierarchy when Start runs get the listener.
        Button[] buttons = GetComponentsInChildren<Button>();
        foreach(Button btn in buttons)
        {
            btn.onClick.AddListener(onTap);
        }
    }

    void onTap()
    {
        MusicSoundController.playSound(sound);
    }


}
