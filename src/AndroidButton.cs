/*
 * Lets the Escape key (Android back) or the Menu key press the required Button on this object,
 * each enabled by its own flag.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class AndroidButton : MonoBehaviour
{
	public bool backButton;
	public bool menuButton;
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape) && backButton) {
			GetComponent<Button> ().onClick.Invoke ();

		}
		if (Input.GetKeyDown (KeyCode.Menu) && menuButton) {
			GetComponent<Button> ().onClick.Invoke ();

		}
	}
}
