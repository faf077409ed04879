/*
 * Runs the avatar page: a pooled, paged grid of country buttons where only unlocked countries, or
 * all of them when unlockedAll is set, accept clicks. A click only sets MainData.avatarCountry.
 * Update sees it differ from current and moves the unitedNations ball into its haircut pose over
 * half a second. It then starts doHaircut, which updates avatar and label and sets current, so the
 * ball moves back. onTapOut copies the choice to the main menu avatars and saves it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MenuAvatarController : MonoBehaviour
{
    public MainMenuController main;
    public CountryBallBackground unitedNations;
    public CountryBallBackground avatar;
    public Text countrLabel;
    public MenuAvatarControllerProfile buttonSource;
    public RectTransform buttonsPanel;
    public float margin = 18f;
    public float space = 10f;
    public List<CountryData> countrysList;
    public List<MenuAvatarControllerProfile> buttons = new List<MenuAvatarControllerProfile>();

    private Vector3 haircutOriPoint;
    public Vector3 haircutPoint;
    private Vector3 haircutOriRotation;
    public Vector3 haircutRotation;
    public ParticleSystem haircutEffect;

    private int page = 0;

    private CountryData current;
    private float haircutTimer = 0;
    public AnimationClip haircutAnimation;
    public AudioClip haircutSource;
    public Mesh defaultBallModel;

    public bool unlockedAll = false;

    public void Start()
    {
        countrysList = new List<CountryData>();
        countrysList.AddRange(MainData.countryList);
        countrysList.AddRange(MainData.countryExtraList);
        haircutOriPoint = unitedNations.transform.localPosition;
        haircutOriRotation = unitedNations.transform.localEulerAngles;
        current = MainData.avatarCountry;
    }

    public void onTapIn()
    {
        page = 0;
        avatar.setCountry(MainData.avatarCountry);
        current = MainData.avatarCountry;
        countrLabel.text = MainData.avatarCountry.getTitle();
        updateTable();
    }

    private void updateTable()
    {
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right; placement below
        // starts from the top-left corner.
        Vector3[] corners = new Vector3[4];
        buttonsPanel.GetWorldCorners(corners);

        RectTransform buttonRT = buttonSource.GetComponent<RectTransform>();

        // Counts how many buttons fit: a 400-wide panel, margin 18, button width 80 and space 10
        // give floor((400-36-80)/90 + 1) = 4 columns.
        int column = Mathf.FloorToInt((buttonsPanel.rect.width - margin * 2 - buttonRT.rect.width) / (buttonRT.rect.width + space) + 1);
        int row = Mathf.FloorToInt((buttonsPanel.rect.height - margin * 2 - buttonRT.rect.height) / (buttonRT.rect.height + space) + 1);


        // Buttons are built once, from the first call's layout; later calls reuse them by slot
        // index, so panel and button sizes must stay the same.
        if (buttons.Count == 0)
        {
            for (int y = 0; y < row; y++)
            {
                for (int x = 0; x < column; x++)
                {
                    var button = Instantiate(buttonSource);
                    buttons.Add(button);
                    button.GetComponent<RectTransform>().SetParent(buttonsPanel);
                    // Goes along the top edge to the slot's centre x, then down the left edge to
                    // its centre y, each as a fraction of the panel size.
                    button.transform.position =
                        Vector3.Lerp(corners[1], corners[2], (margin + (buttonRT.rect.width + space) * x + buttonRT.rect.width * 0.5f) / buttonsPanel.rect.width)
                        + (corners[0] - corners[1]) * ((margin + (buttonRT.rect.height + space) * y + buttonRT.rect.height * 0.5f) / buttonsPanel.rect.height);
                    button.transform.localScale = Vector3.one;
                    button.transform.localRotation = Quaternion.identity;
                } 
            }
        }

        for (int y = 0; y < row; y++)
        {
            for (int x = 0; x < column; x++)
            {
                // Adds the page offset: with 4 columns, 3 rows and page 1, slot x 2, y 1 maps to 2
                // + 4 + 12 = 18.
                int index = x + y * column + page * column * row;
                var button = buttons[x + y * column];
                if (index >= countrysList.Count)
                {
                    button.gameObject.SetActive(false);
                    continue;
                }
                button.gameObject.SetActive(true);
                var country = countrysList[index];
                button.setCountry(country);

                // Pooled buttons keep listeners from earlier pages, so they are cleared before
                // this slot's country is bound; locked countries get no listener.
                button.GetComponent<Button>().onClick.RemoveAllListeners();
                if (MainData.countryUnlockedList.Contains(country) || unlockedAll)
                {
                    
                    button.GetComponent<Button>().onClick.AddListener(()=>onButtonClick(country));
                    button.lockIcon.SetActive(false);
                }
                else
                {
                    button.lockIcon.SetActive(true);
                }
                
            }
        }
    }

    public void onTapOut()
    {
        foreach (var each in main.avatars)
        {
            each.removeObject();
            each.renderer.sharedMesh = defaultBallModel;
            each.setCountry(MainData.avatarCountry);
        }

        MainData.saveSelectedAvatar();
    }

    public void onLeftTap()
    {
        if (page > 0)
            page--;
        updateTable();
    }

    public void onRightTap()
    {
        Vector3[] corners = new Vector3[4];
        buttonsPanel.GetWorldCorners(corners);

        RectTransform buttonRT = buttonSource.GetComponent<RectTransform>();

        int column = Mathf.FloorToInt((buttonsPanel.rect.width - margin * 2 - buttonRT.rect.width) / (buttonRT.rect.width + space) + 1);
        int row = Mathf.FloorToInt((buttonsPanel.rect.height - margin * 2 - buttonRT.rect.height) / (buttonRT.rect.height + space) + 1);

        // Advances only while the next page starts inside the list: with 20 countries and 12
        // slots, page 0 goes to 1, and page 1 stays because 24 is not below 20.
        if ((page + 1) * column * row < countrysList.Count)
            page++;
        updateTable();
    }

    public void onButtonClick(CountryData country)
    {
        MainData.avatarCountry = country;
    }

    void Update()
    {
        if (MainData.avatarCountry != current)
        {
            // Rises by 2 per second; the frame it reaches 1 starts doHaircut once, and the outer
            // check stops more starts until current catches up and the timer falls.
            if (haircutTimer < 1)
            {
                haircutTimer += Time.deltaTime / (0.5f);

                if(haircutTimer >= 1)
                {
                    StartCoroutine("doHaircut");
                }
            }
        }
        else
        {
            if (haircutTimer > 0)
            {
                haircutTimer -= Time.deltaTime / (0.5f);
            }
        }


        // Vector3.Lerp and Quaternion.Lerp clamp t to 0..1, so overshoot past 1 holds the haircut
        // pose.
        unitedNations.transform.localPosition = Vector3.Lerp(haircutOriPoint, haircutPoint, haircutTimer);
        unitedNations.transform.localRotation = Quaternion.Lerp(Quaternion.Euler(haircutOriRotation), Quaternion.Euler(haircutRotation), haircutTimer);
    }
    
    private System.Collections.IEnumerator doHaircut()
    {
        var barber = unitedNations.GetComponent<CountryBallBackground>();
        barber.playAnimation(haircutAnimation);
        MusicSoundController.playSound(haircutSource);
        // The effect starts 0.1 s after the sound and animation and stops 0.5 s later; only then
        // does the avatar change.
        yield return new WaitForSeconds(0.1f);
        haircutEffect.Play();
        yield return new WaitForSeconds(0.5f);
        haircutEffect.Stop();
        // Takes whatever is selected now, which can differ from the country that started the
        // haircut.
        current = MainData.avatarCountry;
        countrLabel.text = current.getTitle();
        avatar.removeObject();
        avatar.renderer.sharedMesh = defaultBallModel;
        avatar.setCountry(current);
    }
    void OnDrawGizmos()
    {
        // haircutPoint and haircutRotation are local to the ball's parent, as in Update, so they
        // are converted through the parent to draw the gizmo.
        var trans = unitedNations.transform.parent.TransformPoint(haircutPoint); 
        Gizmos.DrawWireSphere(trans, 1.0f);
        Gizmos.DrawLine(
            trans,
            trans + unitedNations.transform.parent.rotation * Quaternion.Euler(haircutRotation) * Vector3.forward * 3);
    }
}
