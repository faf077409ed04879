using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Opening : MonoBehaviour
{
    public Animation animation;
    public GameObject forceName;

    /// <summary>
    /// Each step waits a frame, so the rename and the play happen after every Start of the first
    /// frame has run.
    /// </summary>
    IEnumerator Start()
    {
        // Plays once; the comics page clears the flag to replay it as a preview.
        if (MainData.openingPlayed)
        {
            Application.LoadLevel("menu");
            yield break;
        }
        yield return null;
        // Same name WhereMerica gives its one hidden figure.
        forceName.name = ("usa");
        yield return null;
        animation.Play();
        while (animation.isPlaying)
            yield return null;
        MainData.openingPlayed = true;
        // The comics page lists the opening under this key.
        MainData.unlockContent("opening");
        // A preview was loaded on top of the menu: it unloads itself and hands back, as GameOverController does.
        if (MainData.gameoverPreview)
        {
            MainData.gameoverPreview = false;
            Application.UnloadLevel("opening");
            if (MainData.gameoverPreviewFallback != null)
                MainData.gameoverPreviewFallback();
        }
        else
        {
            Application.LoadLevel("menu");
        }
    }
}
