/*
 * Drives a country ball in an upper panel that cycles idle animations and short waits, and plays
 * key and remote animations on request. The request methods stop the tracked coroutine and start a
 * new one, and all but doKeyDownAnimation first hide equipmentsForAnimation and reset the pose.
 * doWait and doIdle hand back to doNextAction, which resets the pose and picks again, forming a
 * loop; the key and remote coroutines never call it, so their last pose holds until another
 * request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UpperPanelCountryBall : CountryBallBase {

    [System.Serializable]
    public class Animations {
        public AnimationClip[] idleAnimations;
        public AnimationClip keyUp;
        public AnimationClip keyDown;
        public AnimationClip remotePick;
        public AnimationClip remoteControl;
    }

    public Animations animations = new Animations();
    public GameObject[] equipmentsForAnimation;
    Coroutine currentCoroutine;

    public bool isPlayer;

    protected override void Awake() {
        base.Awake();
    }

    /// <summary>
    /// Enabling starts the idle loop through doIdleAnimation's wait.
    /// </summary>
    void OnEnable() {
        doIdleAnimation();
    }

    void doNextAction() {
        resetPose();

        List<RandomChoice> randomList = new List<RandomChoice>() {
            new RandomChoice() {
                name = "doIdle",
                weight = 1f,
            },
            new RandomChoice() {
                name = "doWait",
                weight = 0.5f,
            },
            new RandomChoice() {
                name = "doRotate",
                weight = 0.8f,
            },
            new RandomChoice() {
                name = "doWander",
                weight = 1f,
            },
        };

        float weightSum = 0f;
        foreach (var c in randomList) {
            weightSum += c.weight;
        }
        float random = Random.Range(0, weightSum);
        RandomChoice selectedItem = null;
        foreach (var c in randomList) {
            random -= c.weight;
            if (random <= 0) {
                selectedItem = c;
                break;
            }
        }

        // Only doIdle gets its own coroutine; doWait, doRotate and doWander all start doWait, so
        // idle runs with chance 1 / 3.3, about 30%, and a wait otherwise.
        if (selectedItem.name == "doIdle") {
            currentCoroutine = StartCoroutine("doIdle");
        } else {
            currentCoroutine = StartCoroutine("doWait");
        }
    }

    /// <summary>
    /// After the base refresh, every object in extras is detached, destroyed and the list cleared;
    /// detaching takes it out of the hierarchy at once, since Destroy completes only at frame end.
    /// </summary>
    public override void updateDisplay() {
        base.updateDisplay();
        foreach (var g in extras) {
            g.transform.parent = null;
            Destroy(g);
        }
        extras.Clear();
    }

    IEnumerator doWait() {

        yield return new WaitForSeconds(Random.Range(0.5f, 1.2f));
        doNextAction();
    }

    IEnumerator doIdle() {

        // Plays a random idle clip by name, so the clip must be on the Animation component under
        // that name; the loop waits until nothing plays, plus one frame.
        GetComponent<Animation>().Play(animations.idleAnimations[Random.Range(0, animations.idleAnimations.Length)].name);

        while (GetComponent<Animation>().isPlaying) {
            yield return null;
        }
        yield return null;
        doNextAction();
    }

    /// <summary>
    /// Plays remotePick to its end, then starts remoteControl and stops without picking a next
    /// action.
    /// </summary>
    IEnumerator doRemoteControl() {

        GetComponent<Animation>().Play(animations.remotePick.name);
        while (GetComponent<Animation>().isPlaying) {
            yield return null;
        }
        GetComponent<Animation>().Play(animations.remoteControl.name);
    }

    IEnumerator doKeyUp() {
        
        GetComponent<Animation>().Play(animations.keyUp.name);
        yield return null;
    }
    IEnumerator doKeyDown() {

        GetComponent<Animation>().Play(animations.keyDown.name);
        yield return null;
    }

    public void doRemotePickAnimation() {
        foreach (var g in equipmentsForAnimation) {
            g.SetActive(false);
        }
        resetPose();
        if (currentCoroutine != null) {
            StopCoroutine(currentCoroutine);
        }
        currentCoroutine = StartCoroutine("doRemoteControl");
    }

    public void doKeyUpAnimation() {
        foreach (var g in equipmentsForAnimation) {
            g.SetActive(false);
        }
        resetPose();
        if (currentCoroutine != null) {
            StopCoroutine(currentCoroutine);
        }
        currentCoroutine = StartCoroutine("doKeyUp");
    }

    /// <summary>
    /// Unlike the other requests, it keeps equipment and pose as the key-up animation left them.
    /// </summary>
    public void doKeyDownAnimation() {
        if (currentCoroutine != null) {
            StopCoroutine(currentCoroutine);
        }
        currentCoroutine = StartCoroutine("doKeyDown");
    }

    public void doIdleAnimation() {

        foreach (var g in equipmentsForAnimation) {
            g.SetActive(false);
        }
        resetPose();
        if (currentCoroutine != null) {
            StopCoroutine(currentCoroutine);
        }
        currentCoroutine = StartCoroutine("doWait");
    }

}
