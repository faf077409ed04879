/*
 * Builds two button grids at start, one for crisis comics and one for animations, each with as
 * many slots as the longer list. A comic button opens an image pager over its crisis's instruction
 * images and takes over the menu's back key. An animation button marks a preview in MainData and
 * stores a fallback that undoes the menu hiding. It then loads the opening or gameover scene
 * additively over the menu. Locked entries keep their "lock" child and get no click handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuComicController : MonoBehaviour
{
    [Serializable]
    public class ComicData
    {
        public string title;
        public CrisisData crisis;
    }
    
    [Serializable]
    public class AnimationData
    {
        public string title;
        public MainData.GameOverType gameover;
    }
    public RectTransform comicRoot;
    public RectTransform animationRoot;
    public ComicData[] comics;
    public AnimationData[] animations;
    public Button buttonSource;
    public GameObject comicPanel;

    private CrisisData current;
    private int currentImage = 0;

    public Image image;
    public GameObject[] disableObjects;
    public MainMenuController menu;

    public bool unlockAllForTest;

    // Use this for initialization
    void Start()
    {
        // The test unlock applies only in debug builds.
        bool unlock = unlockAllForTest && Debug.isDebugBuild;
        comicPanel.SetActive(false);
        var max = comics.Length;
        if (max < animations.Length)
            max = animations.Length;
        for (int i = 0; i < max; i++)
        {
            var button = Instantiate(buttonSource);
            GameObject root = button.gameObject;
            if (i < comics.Length)
            {
                // Declared inside the loop, so each click handler captures its own entry.
                var each = comics[i];          

                root = button.gameObject;

                // The label comes from the crisis's instruction title, not ComicData.title.
                button.GetComponentInChildren<Text>().text = each.crisis.instructionData.title;

                if (unlock || MainData.didShowTutor(each.crisis.name))
                {
                    button.onClick.AddListener(
                        () =>
                        {
                            current = each.crisis;
                            currentImage = 0;
                            comicPanel.SetActive(true);
                            this.updateDisplay();
                            // Escape now closes the comic panel through onBackTapComic instead of
                            // the page.
                            menu.onBackTapHandle = onBackTapComic;
                        });
                    // buttonSource needs a child named "lock"; without one Find returns null and
                    // this line throws.
                    root.transform.Find("lock").gameObject.SetActive(false);
                }
            }
            else
            {
                // Slots past the end of comics become blank buttons that ignore taps.
                button.GetComponentInChildren<Text>().text = string.Empty;
                button.interactable = false;
                root.transform.Find("lock").gameObject.SetActive(false);
            }

            
            root.transform.SetParent(comicRoot);
            root.transform.localPosition = new Vector3(
                root.transform.localPosition.x,
                root.transform.localPosition.y,
                0);
            root.transform.localRotation = Quaternion.identity;
            root.transform.localScale = Vector3.one;
        }

        for (int i = 0; i < max; i++)
        {
            GameObject root = null;
            var button = Instantiate(buttonSource);
            root = button.gameObject;
            if (i<animations.Length)
            {
                var each = animations[i];
                root = button.gameObject;
                button.GetComponentInChildren<Text>().text = each.title;
                string key;
                // Unknown is the opening animation, unlocked under the key "opening"; any other
                // type uses its enum name as key.
                if(each.gameover == MainData.GameOverType.Unknown)
                {
                    key = "opening";
                }
                else
                {
                    key = each.gameover.ToString();
                }
                if (unlock || MainData.contentUnlockedList.Contains(key))
                {
                    button.onClick.AddListener(
                        () =>
                        {
                            if (each.gameover == MainData.GameOverType.Unknown)
                            {
                                MainData.gameoverPreview = true;
                                // Clears itself, then shows the hidden menu objects again; the
                                // gameover version below also restarts the menu track.
                                MainData.gameoverPreviewFallback = () =>
                                {
                                    MainData.gameoverPreviewFallback = null;
                                    foreach (var obj in disableObjects)
                                        obj.SetActive(true);
                                };
                                MainData.openingPlayed = false;
                                StartCoroutine(loadScene("opening"));
                            }
                            else
                            {
                                MainData.gameoverPreview = true;
                                MainData.gameoverType = each.gameover;
                                MainData.gameoverPreviewFallback = () =>
                                {
                                    MainData.gameoverPreviewFallback = null;
                                    foreach (var obj in disableObjects)
                                        obj.SetActive(true);
                                    MusicSoundController.playMusic(menu.music);
                                };
                                StartCoroutine(loadScene("gameover"));
                            }
                        });
                    root.transform.Find("lock").gameObject.SetActive(false);

                }

                button.transform.SetParent(animationRoot);
                root = button.gameObject;
            }
            else
            {
                // Blank animation slots hide all their children and ignore taps.
                foreach(Transform child in button.transform)
                {
                    child.gameObject.SetActive(false);
                }
                button.interactable = false;
            }
            root.transform.SetParent(animationRoot);
            root.transform.localPosition = new Vector3(
                root.transform.localPosition.x,
                root.transform.localPosition.y,
                0);
            root.transform.localRotation = Quaternion.identity;
            root.transform.localScale = Vector3.one;
                
        }
    }
    void onBackTapComic()
    {
        onExitTap();
    }

    private IEnumerator loadScene(string scene)
    {

        print(scene);

        // Additive, so the menu scene stays loaded underneath; LoadScene completes on the next
        // frame, so the menu objects are hidden only after one yield.
        SceneManager.LoadScene(scene, LoadSceneMode.Additive);
        yield return null;
        foreach (var each in disableObjects)
        {
            each.SetActive(false);
        }
    }

    public void updateDisplay()
    {
        // No images leaves the display blank; otherwise currentImage picks the sprite, so current
        // must be set first.
        if (current.instructionData.images.Length == 0)
        {
            image.sprite = null;
        }
        else
        {
            image.sprite = current.instructionData.images[currentImage];
        }
    }

    public void onLastTap()
    {
        // Stays at the first image.
        if(currentImage > 0)
        {
            currentImage--;
        }
        updateDisplay();
    }

    public void onNextTap()
    {
        // Stops at the last image; with no images, Length - 1 is -1 and the index stays 0.
        if (currentImage < current.instructionData.images.Length - 1)
        {
            currentImage++;
        }
        updateDisplay();
    }

    public void onExitTap()
    {
        comicPanel.SetActive(false);
        // Cleared so Escape falls back to the main menu's own handling.
        menu.onBackTapHandle = null;
    }
}
