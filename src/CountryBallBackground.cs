using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CountryBallBackground : CountryBallBase
{
    public CountryData country;
    public AnimationClip[] idleAnimations;

    public ObjectData decorationInsert;
    public ObjectData toolInHandInsert;
    public Texture faceInsert;

    Coroutine current;
    Vector3 cacheScale;
    void Awake()
    {
        // The scale set in the scene is read once, so each enable multiplies the country's scale
        // by it and not by the result of the last enable.
        cacheScale = transform.localScale;
    }
    public void setDefaultFace(Texture texture = null)
    {
        defaultFace = texture;
    }
    void OnEnable()
    {
        init();
        // The scene's scale is multiplied back after setCountry, so it multiplies onto the
        // country's scale.
        if (country)
        {
            setCountry(country);
            transform.localScale *= cacheScale.x;
        }
        if (decorationInsert)
        {
            setObject(decorationInsert);
        }
        if (toolInHandInsert)
        {
            setObject(toolInHandInsert);
        }
        if (faceInsert)
        {
            setFace(faceInsert);
            // defaultFace is stored after setFace so later face resets return to the inserted
            // face.
            defaultFace = faceInsert;
        }
        updateDisplay();
        Animation anim = GetComponent<Animation>();
        // Without an Animation component the background ball stays static and no action loop
        // starts.
        if (anim != null)
        {
            List<AnimationClip> targets = new List<AnimationClip>();
            targets.AddRange(idleAnimations);
            foreach (AnimationClip clip in targets)
            {
                anim.AddClip(clip, clip.name);
            }
            doNextAction();
        }
    }
    public void doNextAction()
    {
        resetPose();
        // 70 percent of the time an idle clip plays, if there is one, otherwise it waits 0.5 to 1.2
        // seconds.
        if (Random.value < 0.7f && idleAnimations.Length > 0)
        {
            current = StartCoroutine("doIdle");
        }
        else
        {
            current = StartCoroutine("doWait");
        }
    }
    public void playAnimation(AnimationClip clip)
    {
        if (current != null)
        {
            StopCoroutine(current);
        }
        resetPose();
        current = StartCoroutine(doAnimation(clip));
    }
    IEnumerator doIdle()
    {
        AnimationClip clip = idleAnimations[Random.Range(0, idleAnimations.Length)];
        GetComponent<Animation>().Play(clip.name);
        yield return new WaitForSeconds(clip.length);
        doNextAction();
    }
    IEnumerator doWait()
    {
        yield return new WaitForSeconds(Random.Range(0.5f, 1.2f));
        doNextAction();
    }
    IEnumerator doAnimation(AnimationClip clip)
    {
        Animation anim = GetComponent<Animation>();
        // The clip is added only if absent, so external clips can be played without registering
        // them first.
        if (anim.GetClip(clip.name) == null)
        {
            anim.AddClip(clip, clip.name);
        }
        print(clip.name + ": " + clip.length);
        anim.Play(clip.name);
        yield return new WaitForSeconds(clip.length);
        doNextAction();
    }
}
