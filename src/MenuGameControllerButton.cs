/*
 * Holds the main button, info button and icon of one weapon entry for MenuGameController.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuGameControllerButton : MonoBehaviour
{
    public Button mainButton;
    public Button infoButton;
    public Image icon;
}
