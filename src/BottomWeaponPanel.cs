/*
 * Radio-style panel of four weapon-type buttons. tapButton records the chosen type, and
 * updateDisplay then redraws every button so that only the chosen one shows the on sprite with its
 * child pushed down.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;

public class BottomWeaponPanel : MonoBehaviour
{
    public Button buttonTap,buttonDrone,buttonMinigun,buttonNuke;
    public Sprite spriteOff, spriteOn;
    public float pressOffset = 8;
    /// <summary>
    /// Defaults to 0, so the tap button is drawn as selected at start.
    /// </summary>
    int selectedType;

    void Start()
    {
        updateDisplay();
    }

    /// <summary>
    /// The button of the last tapped type (0 tap, 1 drone, 2 minigun, 3 nuke) is shown on.
    /// </summary>
    public void updateDisplay()
    {
        updateButton(buttonTap, selectedType == 0);
        updateButton(buttonDrone, selectedType == 1);
        updateButton(buttonMinigun, selectedType == 2);
        updateButton(buttonNuke, selectedType == 3);
    }

    private void updateButton(Button btn, bool isOn)
    {
        btn.GetComponent<Image>().sprite = (isOn ? spriteOn : spriteOff);
        // The first child sits at half the button's height, lowered by pressOffset when on: with a
        // height of 100 and an offset of 8 it sits at y 42 when on and y 50 when off.
        btn.transform.GetChild(0).localPosition = new Vector3(0, btn.GetComponent<RectTransform>().rect.height / 2 - (isOn ? pressOffset : 0), 0);
    }

    /// <summary>
    /// Takes an int so that a Button onClick event with an integer argument can call it, using the
    /// type numbers listed on updateDisplay.
    /// </summary>
    public void tapButton(int type)
    {
        selectedType = type;
        updateDisplay();
    }
}
