/*
 * Drives the main menu. Start shows the saved avatar on every background ball and plays a random
 * track. Each frame, LateUpdate feeds each page a scroll ratio from its button's position and
 * routes the back key. onPageTap stores the chosen pair in current and zooms a shared transition
 * view from that button to full screen. onBackTap zooms it back, and scaleOutView copies current
 * before onBackTap clears it. Other controllers take over the back key through onBackTapHandle and
 * read music to resume the menu track.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour
{
    /// <summary>
    /// Links a menu button to the page it opens; onPageTap finds the pair by its page and animates
    /// from its button.
    /// </summary>
    [Serializable]
    public class ButtonScenePair 
    {
        public MainMenuButton button;
        public MenuPage scene;
    }
    public CountryBallBackground[] avatars;
    public GameObject scrollContent;

    public ButtonScenePair[] buttonScenePairs;

    public Canvas baseUI;
    public GameObject transitionRoot;
    public MainMenuButton transitionView;
    public Camera uiCamera;

    private ButtonScenePair current;
    public CountryData defaultCountry;


    private static bool startGame;

    /// <summary>
    /// While non-null, the back key calls this instead of closing the open page or quitting;
    /// MenuComicController sets it while its comic panel is open and clears it on exit.
    /// </summary>
    public Action onBackTapHandle;

    public AudioClip[] musicList;
    [NonSerialized]
    public AudioClip music;

    public ScrollRect scrollDrag;
    public ScrollRect scrollFollow;
    // Use this for initialization
    void Start()
    {
        UnityEngine.Advertisements.Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
        AdManager.RequestBanner();
        MainData.loadSelectedAvatar();
        foreach (var avatar in avatars)
            avatar.setCountry(MainData.avatarCountry);

        // Random.Range with int bounds excludes the upper bound, so any index from 0 to Length-1
        // can be picked; musicList needs at least one clip.
        music = musicList[UnityEngine.Random.Range(0, musicList.Length)];
        MusicSoundController.playMusic(music);
    }

    void LateUpdate()
    {
        foreach (var pair in buttonScenePairs)
        {
            var rt = pair.button.getScreenRect();
            // Maps the button's vertical place to 0..1: with screen height 1000 and rect height
            // 200, yMin -200 gives 0/1200 = 0 and yMin 1000 gives 1200/1200 = 1.
            float ratio = (rt.yMin + rt.height) / (Screen.height + rt.height);
            pair.scene.updateScrollPosition(ratio);
        }

        // Escape is also the Android back button; an override handler comes first, then closing an
        // open page, then quitting.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (onBackTapHandle != null)
            {
                onBackTapHandle();
            }
            else if (current != null)
            {
                onBackTap();
            }
            else
            {
                Application.Quit();
            }
        }
    }

    public void onPlayTap()
    {
        SceneManager.LoadScene("main");
    }

    public void onPageTap(MenuPage selected)
    {
        current = null;
        transitionRoot.SetActive(true);
        foreach (var pair in buttonScenePairs)
        {
            if(pair.scene == selected)
            {
                current = pair;
                // Depth 2 draws the chosen button's camera above the others, which are set to 0.
                pair.button.targetCamera.depth = 2;
            }
            else
            {
                pair.button.targetCamera.depth = 0;
            }
        }

        if (current != null)
        {
            // Stays disabled until scaleOutView re-enables it at the end of the zoom-out.
            current.button.enabled = false;
            transitionView.targetCamera = current.button.targetCamera;
            transitionView.GetComponent<RectTransform>().position = current.button.transform.position;
            // Started by name so that onBackTap can stop it by the same name.
            StartCoroutine("scaleInView");

            // SendMessage reaches each component on the page's GameObject that has an onTapIn
            // method, such as MenuAvatarController.onTapIn; pages without one are skipped.
            current.scene.SendMessage("onTapIn", SendMessageOptions.DontRequireReceiver);
        }
    }

    private IEnumerator scaleInView()
    {
        var pair = current;
        RectTransform rootRT = transitionRoot.GetComponent<RectTransform>();
        RectTransform viewRT = transitionView.GetComponent<RectTransform>();
        var oriSize = viewRT.rect;
        // Centred anchors make sizeDelta equal the rect size, so the lerps below set the view's
        // size directly.
        viewRT.anchorMin = new Vector2(0.5f, 0.5f);
        viewRT.anchorMax = new Vector2(0.5f, 0.5f);
        viewRT.sizeDelta = oriSize.size;
        var oriCenter = pair.button.transform.position;
        transitionView.transform.position = oriCenter;
        var oriPos = oriCenter;

        float timer = 0;
        Vector3 worldPoint;
        // World point of the screen centre on the root's plane, where the view ends up.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rootRT, new Vector2(Screen.width / 2, Screen.height / 2), uiCamera, out worldPoint);

        pair.button.referenceCamera.ResetProjectionMatrix();
        var cg = transitionRoot.GetComponent<CanvasGroup>();
        // Runs for about one second of frames; Lerp clamps t to 1, so the last frame's overshoot
        // still lands on full-screen size and centre.
        while (timer < 1)
        {
            timer += Time.deltaTime;

            viewRT.sizeDelta = Vector2.Lerp(oriSize.size, rootRT.rect.size, timer);
            transitionView.transform.position = Vector3.Lerp(oriPos, worldPoint, timer);
            transitionView.margin = Mathf.Lerp(5,0,timer);

            cg.alpha = 1 - timer;
            yield return null;
        }

        // Once the page covers the screen, the overlay and the base menu canvas are hidden until
        // scaleOutView shows them again.
        transitionRoot.gameObject.SetActive(false);

        baseUI.gameObject.SetActive(false);
        yield return null;
    }

    public void onBackTap()
    {
        if (current != null)
        {
            // A zoom-in still running is stopped, so it can't hide the menu after the scale-out.
            StopCoroutine("scaleInView");
            // StartCoroutine runs scaleOutView up to its first yield right away, so it copies
            // current before the lines below clear it.
            StartCoroutine(scaleOutView());
            current.scene.SendMessage("onTapOut", SendMessageOptions.DontRequireReceiver);
            current = null;
        }
    }

    private IEnumerator scaleOutView()
    {
        transitionRoot.gameObject.SetActive(true);
        baseUI.gameObject.SetActive(true);

        var pair = current;
        RectTransform rootRT = transitionRoot.GetComponent<RectTransform>();
        RectTransform viewRT = transitionView.GetComponent<RectTransform>();
        var oriSize = viewRT.rect;
        var oriPos = transitionView.transform.position;

        float timer = 0;
        Vector3 worldPoint;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rootRT, new Vector2(Screen.width / 2, Screen.height / 2), uiCamera, out worldPoint);

        var cg = transitionRoot.GetComponent<CanvasGroup>();
        while (timer < 1)
        {
            timer += Time.deltaTime;

            // Shrinks from wherever the view is now back to the button's size and position while
            // the overlay fades in.
            viewRT.sizeDelta = Vector2.Lerp(oriSize.size, pair.button.GetComponent<RectTransform>().rect.size, timer);
            transitionView.transform.position = Vector3.Lerp(oriPos, pair.button.transform.position, timer);
            transitionView.margin = Mathf.Lerp(0, 5, timer);
            cg.alpha = timer;

            yield return null;
        }

        transitionRoot.gameObject.SetActive(false);

        // Undoes the button and camera changes made in onPageTap.
        pair.button.enabled = true;
        pair.button.targetCamera.depth = 0;
    }

    /// <summary>
    /// Interpolates each of the 16 elements on its own; Mathf.Lerp clamps time to 0..1, so elements
    /// 0 and 2 at time 0.5 give 1.
    /// </summary>
    public static Matrix4x4 MatrixLerp(Matrix4x4 from, Matrix4x4 to, float time)
    {
        Matrix4x4 ret = new Matrix4x4();
        for (int i = 0; i < 16; i++)
            ret[i] = Mathf.Lerp(from[i], to[i], time);
        return ret;
    }
    
    void OnDestroy()
    {
        AdManager.clearAdRequest();
    }
}
