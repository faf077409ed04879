using UnityEngine;

/// <summary>
/// Marks the icon of a running crisis in the game screen's row.
/// </summary>
public class CrisisIcon : MonoBehaviour {
}
