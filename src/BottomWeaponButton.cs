/*
 * Bottom-bar button for a single PlayerWeapon, polled every frame. A dark overlay shows how much
 * energy the weapon still lacks, and the icon and sprites show whether it is active. A tap plays a
 * sound and asks GameController to switch to this weapon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;

public class BottomWeaponButton : Button
{
    public PlayerWeapon target;
    public Image image1;
    public Image buttonBase, buttonDark;
    public Sprite spriteOff, spriteOn;
    public AudioClip clickSound;

    /// <summary>
    /// Rest position of the icon, captured on enable, so the -5 press offset in Update is always
    /// applied from the same base rather than piling up frame after frame.
    /// </summary>
    Vector3 imagePos;

    /// <summary>
    /// Runs the base enable step first.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        imagePos = image1.transform.localPosition;
        image1.sprite = target.icon;
    }

    void Update()
    {
        float progress = target.getProgress();
        if (progress >= 1)   // full
        {
            buttonDark.enabled = false;
        }
        else  // lack of energy
        {
            buttonDark.enabled = true;
            // The overlay covers the missing share of energy: a progress of 0.3 gives a fillAmount
            // of 0.7.
            buttonDark.fillAmount = 1 - progress;
        }

        image1.transform.localPosition = imagePos + new Vector3(0, target.isActivated() ? -5 : 0, 0);
        buttonDark.sprite = buttonBase.sprite = target.isActivated() ? spriteOn : spriteOff;
    }

    /// <summary>
    /// Overriding without calling base skips Button's own click handling, so onClick listeners on
    /// this button do not fire on clicks; the switch goes straight to GameController.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (!IsInteractable())
        {
            return;
        }

        MusicSoundController.playSound(clickSound);

        GameController.instance.switchWeapon(target);
    }
}
