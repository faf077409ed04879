using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode, SelectionBase]
public class CustomScrollRect : ScrollRect
{
	private Vector2 posCache;
	private bool posUpdate = false;

	/// <summary>
	/// Defers content moves to Update, where the latest cached position is applied once.
	/// </summary>
	protected override void SetContentAnchoredPosition (Vector2 position)
	{
		posUpdate = true;
		posCache = position;
	}

	private void Update ()
	{
		if (posUpdate) {
			base.SetContentAnchoredPosition (posCache);
			posUpdate = false;
		}
	}

}
