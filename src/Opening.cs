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

        yield return null;
        // Same name WhereMerica gives its one hidden figure.
        forceName.name = ("usa");
        yield return null;
        animation.Play();
    }
}
