using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// World happiness meter of the game screen; its warning shows while a crisis drains happiness.
/// </summary>
public class HappinessBar : MonoBehaviour {
	public Image fill;
	public GameObject reducingSign;

	public float value {
		get { return fill.fillAmount; }
		set { fill.fillAmount = value; }
	}

	public bool reducing {
		get { return reducingSign.activeSelf; }
		set { reducingSign.SetActive(value); }
	}
}
