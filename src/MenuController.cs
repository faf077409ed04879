/*
 * Settings screen backed by MainData and MusicSoundController. Toggles, control-type buttons and
 * volume sliders read stored values in Start and write changes back. More buttons load the play
 * scene, clear saves, flip test mode or jump straight to an ending.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
    public Button buttonAxisBased;
    public Button buttonPointBased;
    public Button buttonTestMode;
    public Toggle tutorialToggle;
    public Toggle everyPlayToggle;
    public string scene;
    public Slider musicSlider;
    public Slider soundSlider;
    // Use this for initialization
    void Start()
    {
        // The toggle shows the inverse: on means everyPlay is disabled, matching
        // onEveryPlayToggle.
        everyPlayToggle.isOn = !MainData.everyPlayEnabled;
        tutorialToggle.isOn = MainData.skipTutor;

        // Runs before the sliders read the stored volumes below.
        MusicSoundController.init();
        updateButtons();
        // Set before the listeners are added next, so the initial values do not pass through them.
        musicSlider.value = MusicSoundController.musicVolume;
        soundSlider.value = MusicSoundController.soundVolume;
        musicSlider.onValueChanged.AddListener(this.changeMusicVolume);
        soundSlider.onValueChanged.AddListener(this.changeSoundVolume);
    }

    void updateButtons()
    {
        // The button for the active control type is disabled, so only the other one can be tapped.
        buttonAxisBased.interactable = MainData.controlType != MainData.ControlType.AxisBased;
        buttonPointBased.interactable = MainData.controlType != MainData.ControlType.PointBased;
    }

    public void onAxisBasedTap()
    {
        MainData.controlType = MainData.ControlType.AxisBased;
        updateButtons();
    }

    public void onPointBasedTap()
    {
        MainData.controlType = MainData.ControlType.PointBased;
        updateButtons();
    }

    public void onTutorialToggle()
    {
        MainData.skipTutor = tutorialToggle.isOn;
    }

    public void onEveryPlayToggle()
    {
        MainData.everyPlayEnabled = !everyPlayToggle.isOn;
        print("set to: " + MainData.everyPlayEnabled);
    }

    public void onPlayTap()
    {
        SceneManager.LoadScene(scene);
    }
    
    public void onClearTap()
    {
        // Deletes every saved preference, resets the loaded data to its defaults and reloads the
        // first scene.
        MainData.cleanPlayerPrefs();
        SceneManager.LoadScene(0);
    }

    public void onTestTap()
    {
        MainData.testMode = !MainData.testMode;
        // The label shows the new state on a second line.
        buttonTestMode.GetComponentInChildren<Text>().text = "Test Mode\n" + (MainData.testMode ? "On" : "Off");
    }

    public void onEndingTest(int gameoverType)
    {
        // The int from the UI event is cast straight to GameOverType; a TempData record is created
        // if none exists, so the score can be set before loading.
        MainData.gameoverType = (MainData.GameOverType) gameoverType;
        if (TempData.current == null) TempData.startNew();
        TempData.current.scoreRecord = 9999f;
        SceneManager.LoadScene("gameover");
    }

    public void changeMusicVolume(float volume)
    {
        MusicSoundController.musicVolume = volume;
    }

    public void changeSoundVolume(float volume)
    {
        MusicSoundController.soundVolume = volume;
    }
}
