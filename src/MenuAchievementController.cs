/*
 * Fills menu texts from saved stats once at start. The timer and counter texts are format strings
 * filled with MainData values. Each ReplaceItem swaps its placeholder text for an ObscuredPrefs
 * integer.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class MenuAchievementController : MonoBehaviour
{
    [Serializable]
    public class ReplaceItem
    {
        public Text target;
        public string key;
        public string original = "{0}";
    }
    public Text timer;
    private string timerOriText;
    public Text counter;
    private string counterOriText;

    public Text tapUse;
    public Text droneUse;
    public Text minigunUse;
    public Text nukeUse;

    public ReplaceItem[] replaceList;
	void Start ()
    {
        timerOriText = timer.text;
        counterOriText = counter.text;

        // Divides by 60 and keeps one decimal, so a stored value of 90 shows as "1.5".
        timer.text = string.Format(timerOriText, (MainData.gameTime / 60f).ToString("0.0"), (MainData.worldPeaceTime / 60f).ToString("0.0"));
        counter.text = string.Format(counterOriText, MainData.problemSolves.ToString(), MainData.innocentKills.ToString());

        foreach (var each in replaceList)
        {
            var str = ObscuredPrefs.GetInt(each.key, 0).ToString();
            each.target.text = each.target.text.Replace(each.original, str);
        }
    }

    void OnValidate()
    {
        foreach (var each in replaceList)
        {
            if (each.original == string.Empty)
            {
                // An empty original would make string.Replace throw, so it falls back to "{0}".
                each.original = "{0}";
            }
        }
    }
}
