/*
 * A base class that registers with LocalisationManager on enable or inspector change and then runs
 * the update hook that subclasses override; it unregisters on destroy.
 */
using UnityEngine;

public class LocalisedElement : MonoBehaviour {

	protected void OnEnable() {
		refresh();
	}

	protected void OnValidate() {
		refresh();
	}

	protected virtual void refresh() {
		LocalisationManager.Instance.RegisterElement(this);
		update();
	}

	public virtual void update() {

	}

	protected void OnDestroy() {
		LocalisationManager.Instance.UnregisterElement(this);
	}
}
