/*
 * Shop screen. Start shows the coin count and scatters 42 decorative country balls. onAdTap offers
 * a rewarded video for coins, subject to a MainData limit. onDrawTap checks coins and remaining
 * locked countries, then unlocks and pays for one and starts the gashapon animation with a looping
 * draw sound. spawnCountry needs a prior draw, because it stops that sound and uses
 * selectedCountry. It flies a ball to the display point, and after three seconds showResult opens
 * the result panel and restores the menu music. Alerts share one panel that fades out after a
 * delay.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class MenuShopController : MonoBehaviour
{
    public MainMenuController main;

    /// <summary>
    /// Coins given for a finished rewarded video.
    /// </summary>
    public int adEarn = 60;
    public int drawCost = 100;

    public Text coinText;

    public MenuAvatarControllerProfile countryBall;
    public Vector3 decoSpawnArea;

    public Animation gashapon;
    public Transform[] countrySpawnPoints;
    public CountryBallBackground countrySource;

    public GameObject resultPanel;
    public MenuAvatarControllerProfile resultCountrProfile;
    public Text resultCountryText;

    /// <summary>
    /// Country chosen by the latest draw; set in onDrawTap and cleared in showResult.
    /// </summary>
    private CountryData selectedCountry;

    public AudioClip drawSound;
    private AudioSource drawSoundSource;

    public CanvasGroup alertPanel;
    public Text alertText;

    IEnumerator Start()
    {
        alertPanel.gameObject.SetActive(false);

        coinText.text = MainData.coins.ToString();

        gashapon.gameObject.SetActive(false);
        countrySource.gameObject.SetActive(false);
        resultPanel.SetActive(false);

        // wait one frame until all script setup done
        yield return null;

        // make up list of countrys
        List<CountryData> countrysList = new List<CountryData>();
        // Both lists together must hold at least one country, because the random pick below
        // indexes into them.
        countrysList.AddRange(MainData.countryList);
        countrysList.AddRange(MainData.countryExtraList);

        List<MenuAvatarControllerProfile> allCountrys = new List<MenuAvatarControllerProfile>();
        for (int i = 0; i < 42; i++)
        {
            MenuAvatarControllerProfile country = Instantiate(countryBall);
            RectTransform countrytf = country.GetComponent<RectTransform>();
            countrytf.SetParent(countryBall.transform.parent);
            countrytf.localRotation = Quaternion.identity;
            countrytf.localScale = countryBall.transform.localScale;

            countrytf.localPosition = new Vector3(
                    UnityEngine.Random.Range(-decoSpawnArea.x, decoSpawnArea.x),
                    UnityEngine.Random.Range(-decoSpawnArea.y, decoSpawnArea.y),
                    UnityEngine.Random.Range(-decoSpawnArea.z, decoSpawnArea.z)
                );
            // Picks at random with repeats allowed, so the same country can appear more than once
            // among the decorations.
            CountryData randomCountry = (countrysList[UnityEngine.Random.Range(0, countrysList.Count)]);
            country.setCountry(randomCountry);

            // Reorders siblings so that a ball with a larger z is drawn beneath earlier balls with
            // a smaller z. For example, a new ball at index 5 with z 20 moves to index 3 when the
            // ball there has z -10.
            foreach (MenuAvatarControllerProfile otherCountry in allCountrys)
            {
                if (countrytf.GetSiblingIndex() > otherCountry.transform.GetSiblingIndex())
                {
                    if (countrytf.localPosition.z > otherCountry.transform.localPosition.z)
                    {
                        countrytf.SetSiblingIndex(otherCountry.transform.GetSiblingIndex());
                    }
                }
            }

            allCountrys.Add(country);
        }
    }
    
    public void onAdTap()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = onHandleShowResult;

        // When MainData refuses another viewing, no ad is shown and the wait message appears
        // instead.
        if (MainData.registerAdMovieTimes())
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                Advertisement.Show("rewardedVideo", options);
            }
            else
            {
                // When no rewarded video is ready, 2 coins are given anyway.
                MainData.earnCoin(2);
                coinText.text = MainData.coins.ToString();

                alertPanel.gameObject.SetActive(true);
                alertText.text = "Some error happens. 2 coins for you.";
                alertPanel.alpha = 1;
                // Stopping before starting restarts the 3-second timer, so a new message gets its
                // full time on screen.
                StopCoroutine("fadeAlert");
                StartCoroutine("fadeAlert");
            }
        }
        else
        {
            alertPanel.gameObject.SetActive(true);
            alertText.text = "Please wait for tomorrow";
            alertPanel.alpha = 1; 
            StopCoroutine("fadeAlert");
            StartCoroutine("fadeAlert");
        }
    }

    public void onDrawTap()
    {
        if (MainData.coins < drawCost)
        {
            alertPanel.gameObject.SetActive(true);
            alertText.text = "Not enough money";
            alertPanel.alpha = 1;
            StopCoroutine("fadeAlert");
            StartCoroutine("fadeAlert");
            return;
        }

        // Coins are checked first and the locked country second; unlocking and charging happen
        // only after both pass, so a refused draw costs nothing.
        selectedCountry = MainData.getRandomLockedCountry();
        if (selectedCountry == null)
        {
            alertPanel.gameObject.SetActive(true);
            alertText.text = "You already collected all countrys";
            alertPanel.alpha = 1;
            StopCoroutine("fadeAlert");
            StartCoroutine("fadeAlert");
            return;
        }
        MainData.unlockCountry(selectedCountry);
        
        MainData.earnCoin(-drawCost);
        coinText.text = MainData.coins.ToString();

        StartCoroutine("playDraw");

        // Passing null to playMusic pauses the menu music while the draw sound loops, until
        // spawnCountry stops it and showResult restores main.music.
        MusicSoundController.playMusic(null);
        // One source serves every draw.
        if (drawSoundSource == null)
            drawSoundSource = gameObject.AddComponent<AudioSource>();
        // The draw sound takes the music volume setting.
        drawSoundSource.volume = MusicSoundController.musicVolume;
        drawSoundSource.clip = drawSound;
        drawSoundSource.loop = true;
        drawSoundSource.Play();

    }

    /// <summary>
    /// Keeps the alert fully visible for 3 seconds, then fades it out over about one second.
    /// </summary>
    IEnumerator fadeAlert()
    {
        yield return new WaitForSeconds(3);
        float timer = 0;
        while(timer<1)
        {
            timer += Time.deltaTime;
            alertPanel.alpha = 1-timer;
            yield return null;
        }

        alertPanel.gameObject.SetActive(false);
    }

    IEnumerator playDraw()
    {
        gashapon.gameObject.SetActive(true);
        // Shows and plays the gashapon animation, then returns once it stops.
        gashapon.Play();
        while(gashapon.isPlaying)
        {
            yield return null;
        }
    }

    public void spawnCountry()
    {
        // Requires onDrawTap to have run, since that is where drawSoundSource is created.
        drawSoundSource.Stop();

        CountryBallBackground country = Instantiate(countrySource);
        country.gameObject.SetActive(true);
        country.transform.position = countrySpawnPoints[0].position;
        country.transform.localScale = Vector3.one * 0.15f;
        Quaternion rot = Quaternion.Euler(UnityEngine.Random.Range(-20f, 20f), 180, UnityEngine.Random.Range(-60f, 60f));
        // The ball starts at spawn point 0, tilted 90 degrees on x on top of a random tilt, and
        // ends at that random tilt alone.
        country.transform.localRotation = Quaternion.Euler(90,0,0) * rot;
        // The flight goes from spawn point 0 to spawn point 1, then to the template's position
        // while the ball straightens, each leg taking 0.5 s with InSine easing. The result shows
        // once the rotation ends.
        country.transform.DOMove(countrySpawnPoints[1].position, 0.5f).SetEase(Ease.InSine).OnComplete(()=>
        {
            country.transform.DOMove(countrySource.transform.position, 0.5f).SetEase(Ease.InSine);
            country.transform.DOLocalRotateQuaternion(rot, 0.5f).SetEase(Ease.InSine).OnComplete(() =>
            {
                StartCoroutine(showResult(country));
            });
        });

        country.setCountry(selectedCountry);
        // Multiplies the scale after setCountry has run; starting from the 0.15 set above, this
        // gives 0.02025.
        country.transform.localScale *= 0.135f;
    }

    IEnumerator showResult(CountryBallBackground country)
    {
        // Leaves the landed ball on view for 3 seconds before the result panel replaces it.
        yield return new WaitForSeconds(3);
        resultCountrProfile.setCountry(selectedCountry);
        resultCountryText.text = selectedCountry.getTitle();

        gashapon.gameObject.SetActive(false);
        Destroy(country.gameObject);
        resultPanel.SetActive(true);
        selectedCountry = null;

        MusicSoundController.playMusic(main.music);
    }

    void onHandleShowResult(ShowResult result)
    {
        // Only a fully watched video pays adEarn; skipped or failed videos pay nothing, but the
        // coin text is refreshed in every case.
        if (result == ShowResult.Finished)
        {
            MainData.earnCoin(adEarn);
        }

        coinText.text = MainData.coins.ToString();
    }

    public void onResultOkayTap()
    {
        resultPanel.SetActive(false);
    }
}
