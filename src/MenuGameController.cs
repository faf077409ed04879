/*
 * Weapon loadout menu. Start clones a template button for each entry in weaponList. The main
 * button of each clone adds that weapon to MainData.weaponSelectedList, up to three with no
 * duplicates, and its info button fills the info panel. Slot images and the Play button reflect
 * the list through updateDisplay, and Play is enabled only at exactly three weapons. While
 * MainData.skipTutor is false, onTapIn runs a scripted tutorial instead of updateDisplay. It
 * darkens the screen, slides a character in and shows speech lines, then fills the slots with
 * presetWeapons. Removing a weapon during that time shows a refusal speech instead.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuGameController : MonoBehaviour
{
    /// <summary>
    /// One image per selectable slot; presetWeapons must not be longer than this array, because
    /// startTutor indexes it by preset.
    /// </summary>
    public Image[] slots;
    public MenuGameControllerButton buttonSource;
    public PlayerWeaponData[] weaponList;
    public Button playButton;

    public GameObject infoPanel;
    public Text infoTitle;
    public Text infoDescription;

    public AudioClip soundAdd;
    public AudioClip soundRemove;
    public AudioClip soundFail;

    public Canvas bigScreenCanvas;

    [Serializable]
    public class TutorLibrary
    {
        public GameObject root;
        public Image black;
        public RectTransform usa;
        [NonSerialized]
        public Vector3 usaOriPos;
        public Transform bubble;
        public Text bubbleText;
    }

    public TutorLibrary tutorLibrary;
    public string[] beforeSpeech;
    public string[] afterSpeech;
    public string[] avoidRemoveSpeech;

    public PlayerWeaponData[] presetWeapons;

    public float speechDuration = 5;

    private void Start()
    {
        foreach (Animation animation in bigScreenCanvas.GetComponentsInChildren<Animation>())
        {
            animation[animation.clip.name].normalizedTime = UnityEngine.Random.Range(0, 1.0f);
        }

        for (int i = 0; i < weaponList.Length; i++)
        {
            PlayerWeaponData weapon = weaponList[i];
            // Each pass declares its own weapon variable, so every pair of lambdas below captures
            // that button's weapon, not the last one in the list.
            MenuGameControllerButton btn = Instantiate(buttonSource);
            btn.transform.SetParent(buttonSource.transform.parent);
            btn.transform.localScale = Vector3.one;
            btn.transform.localPosition = Vector3.zero;
            btn.transform.localRotation = Quaternion.identity;

            btn.icon.sprite = weapon.icon;

            btn.infoButton.onClick.AddListener(() =>
            {
                onWeaponInfo(weapon);
            });

            btn.mainButton.onClick.AddListener(() =>
            {
                onWeaponSelect(weapon);
            });
        }
        // The template stays in the hierarchy only as a prefab source and is hidden once the
        // clones exist.
        buttonSource.gameObject.SetActive(false);

        infoPanel.SetActive(false);

        if (tutorLibrary.root.activeSelf)
        {
            tutorLibrary.root.SetActive(false);
        }

        // The character's resting position is read once here; the tutorials slide it in from 100
        // units to the left of this point and back out.
        tutorLibrary.usaOriPos = tutorLibrary.usa.localPosition;
    }

    /// <summary>
    /// Removal takes effect only once the tutorial is skipped; otherwise the list is kept and the
    /// refusal speech plays.
    /// </summary>
    public void onSelectedWeaponRemove(int index)
    {
        if (MainData.skipTutor)
        {
            MainData.weaponSelectedList.RemoveAt(index);
            updateDisplay();
            MusicSoundController.playSound(soundRemove);

        }
        else
        {
            // Started by name with StartCoroutine, so it can be stopped by that same name.
            StartCoroutine("avoidRemoveWeapon");
        }
    }

    IEnumerator avoidRemoveWeapon()
    {
        tutorLibrary.root.SetActive(true);
        tutorLibrary.usa.gameObject.SetActive(false);
        tutorLibrary.bubble.gameObject.SetActive(false);
        tutorLibrary.black.color = Color.clear;

        tutorLibrary.usa.gameObject.SetActive(true);
        tutorLibrary.usa.localPosition = tutorLibrary.usaOriPos + new Vector3(-100, 0, 0);
        tutorLibrary.usa.DOLocalMove(tutorLibrary.usaOriPos, 1);

        float timer = 0;
        // Fades the overlay in to half-opaque black over about one second; adding deltaTime before
        // the Lerp lets the last frame reach the full 0.5.
        while (timer < 1)
        {
            yield return null;
            tutorLibrary.black.color = new Color(0, 0, 0, Mathf.Lerp(0, 0.5f, timer + Time.deltaTime));
            timer += Time.deltaTime;
        }

        tutorLibrary.bubble.localScale = Vector3.zero;
        tutorLibrary.bubble.gameObject.SetActive(true);
        tutorLibrary.bubble.DOScale(Vector3.one,0.5f);

        for (int i = 0; i < avoidRemoveSpeech.Length; i++)
        {
            tutorLibrary.bubbleText.text = avoidRemoveSpeech[i];
            timer = speechDuration;
            // Each line stays for speechDuration seconds (5 by default) or until a mouse press.
            while (timer > 0 && !Input.GetMouseButtonDown(0))
            {
                timer -= Time.deltaTime;
                yield return null;
            }
            // GetMouseButtonDown stays true for the whole frame of the press, so waiting one more
            // frame keeps the press that closed this line from also skipping the next one.
            yield return null;
        }

        tutorLibrary.bubble.gameObject.SetActive(false);

        tutorLibrary.usa.DOLocalMove(tutorLibrary.usaOriPos + new Vector3(-100, 0, 0), 1);
        timer = 0;
        while (timer < 1)
        {
            yield return null;
            tutorLibrary.black.color = new Color(0, 0, 0, Mathf.Lerp(0.5f, 0, timer + Time.deltaTime));
            // Dividing deltaTime by 0.5 makes the fade-out take about half a second.
            timer += Time.deltaTime / 0.5f;
        }

        yield return new WaitForSeconds(0.5f);

        tutorLibrary.root.SetActive(false);
    }

    private void onWeaponSelect(PlayerWeaponData weapon)
    {
        // Rejects a fourth weapon and any weapon already chosen, playing the fail sound instead.
        if (MainData.weaponSelectedList.Count < 3 && !MainData.weaponSelectedList.Contains(weapon))
        {
            MainData.weaponSelectedList.Add(weapon);
            updateDisplay();
            MusicSoundController.playSound(soundAdd);

            // The loadout is saved only when it reaches three, the same count that enables Play.
            if (MainData.weaponSelectedList.Count == 3)
            {
                MainData.saveSelectedWeapons();
            }
        }
        else
        {
            MusicSoundController.playSound(soundFail);
        }
    }

    private void onWeaponInfo(PlayerWeaponData weapon)
    {
        infoPanel.SetActive(true);
        infoTitle.text = weapon.title;
        infoDescription.text = weapon.description;
    }

    void updateDisplay()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            // Slots past the list's end and slots for null entries are hidden.
            if (i < MainData.weaponSelectedList.Count && MainData.weaponSelectedList[i] != null)
            {
                slots[i].sprite = MainData.weaponSelectedList[i].icon;
                slots[i].gameObject.SetActive(true);
            }
            else
            {
                slots[i].gameObject.SetActive(false);
            }
        }

        playButton.interactable = MainData.weaponSelectedList.Count == 3;
    }

    /// <summary>
    /// Entry point when the page is opened: the tutorial replaces the normal refresh until
    /// skipTutor is set.
    /// </summary>
    public void onTapIn()
    {
        print("onTapIn");

        if (!MainData.skipTutor)
        {
            StartCoroutine("startTutor");
        }
        else
        {
            updateDisplay();
        }
    }

    IEnumerator startTutor()
    {
        // Slots start empty and Play locked, so the presets appear one by one later.
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i].gameObject.SetActive(false);
        }

        playButton.interactable = false;

        tutorLibrary.root.SetActive(true);
        tutorLibrary.usa.gameObject.SetActive(false);
        tutorLibrary.bubble.gameObject.SetActive(false);
        tutorLibrary.black.color = Color.clear;

        float timer = 0;
        while (timer < 1)
        {
            yield return null;
            tutorLibrary.black.color = new Color(0, 0, 0, Mathf.Lerp(0f, 0.5f, timer + Time.deltaTime));
            timer += Time.deltaTime;
        }
        tutorLibrary.usa.gameObject.SetActive(true);
        tutorLibrary.usa.localPosition = tutorLibrary.usaOriPos + new Vector3(-100, 0, 0);
        tutorLibrary.usa.DOLocalMove(tutorLibrary.usaOriPos, 1);

        yield return new WaitForSeconds(1);

        tutorLibrary.bubble.localScale = Vector3.zero;
        tutorLibrary.bubble.gameObject.SetActive(true);
        tutorLibrary.bubble.DOScale(Vector3.one, 0.5f);

        for (int i = 0; i < beforeSpeech.Length; i++)
        {
            tutorLibrary.bubbleText.text = beforeSpeech[i];
            timer = speechDuration;
            while (timer > 0 && !Input.GetMouseButtonDown(0))
            {
                timer -= Time.deltaTime;
                yield return null;
            }
            yield return null;
        }

        tutorLibrary.bubble.gameObject.SetActive(false);

        timer = 0;
        while (timer < 1)
        {
            yield return null;
            tutorLibrary.black.color = new Color(0, 0, 0, Mathf.Lerp(0.5f, 0f, timer + Time.deltaTime));
            timer += Time.deltaTime / 0.5f;
        }

        // Shows one preset every 0.33 seconds with the add sound; the list itself is replaced only
        // after this loop.
        for (int i = 0; i < presetWeapons.Length; i++)
        {
            slots[i].gameObject.SetActive(true);
            slots[i].sprite = presetWeapons[i].icon;
            MusicSoundController.playSound(soundAdd);
            yield return new WaitForSeconds(0.33f);
        }

        tutorLibrary.bubble.localScale = Vector3.zero;
        tutorLibrary.bubble.gameObject.SetActive(true);
        tutorLibrary.bubble.DOScale(Vector3.one, 0.5f);

        // A fresh list replaces any earlier picks with exactly the presets, before Play is enabled,
        // so a tap during afterSpeech starts with them.
        MainData.weaponSelectedList = new List<PlayerWeaponData>();
        MainData.weaponSelectedList.AddRange(presetWeapons);
        playButton.interactable = true;

        for (int i = 0; i < afterSpeech.Length; i++)
        {
            tutorLibrary.bubbleText.text = afterSpeech[i];
            timer = speechDuration;
            while (timer > 0 && !Input.GetMouseButtonDown(0))
            {
                timer -= Time.deltaTime;
                yield return null;
            }
            yield return null;
        }

        tutorLibrary.root.SetActive(false);
    }
}
