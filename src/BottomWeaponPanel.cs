using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;

public class BottomWeaponPanel : MonoBehaviour
{
    public Button buttonTap,buttonDrone,buttonMinigun,buttonNuke;
    public Sprite spriteOff, spriteOn;
    public float pressOffset = 8;

    void Start()
    {
        updateDisplay();
    }

    public void updateDisplay()
    {
    }

    /// <summary>
    /// Sets the on or off sprite and moves the first child to half the button height, lowered by
    /// pressOffset when on.
    /// </summary>
    private void updateButton(Button btn, bool isOn)
    {
        btn.GetComponent<Image>().sprite = (isOn ? spriteOn : spriteOff);
        btn.transform.GetChild(0).localPosition = new Vector3(0, btn.GetComponent<RectTransform>().rect.height / 2 - (isOn ? pressOffset : 0), 0);
    }

    public void tapButton(int type)
    {
        updateDisplay();
    }
}
