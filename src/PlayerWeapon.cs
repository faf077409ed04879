/*
 * Shared base for the player's weapons. It also supplies raycasts from a screen point through the
 * main camera and a helper that places a tap effect on a hit surface. activate sets idle ball
 * animations, which overriding weapons can replace after calling it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base weapon. The handlers are empty so subclasses override only the events they use. activate
/// and deactivate toggle _isActivated, which subclasses check.
/// </summary>
public class PlayerWeapon:MonoBehaviour{
	public PlayerWeaponData data;
	public Sprite icon;
	protected bool _isActivated = false;

	public virtual void activate(){
		_isActivated = true;

		GameController.instance.gameLibrary.leftBall.doIdleAnimation();
		GameController.instance.gameLibrary.rightBall.doIdleAnimation();
	}
	public virtual void onEarthPointerStart(BaseEventData baseEvent){

	}
	public virtual void onEarthPointerEnd(BaseEventData baseEvent){

	}
	public virtual void onEarthDragStart(BaseEventData baseEvent){

	}
	public virtual void onEarthDragEnd(BaseEventData baseEvent){

	}
	public virtual void onEarthDrag(BaseEventData baseEvent){

	}
	public virtual void onEarthTap(BaseEventData baseEvent){

	}
	public virtual void deactivate(){
		_isActivated = false;
	}

	protected bool raycast(Vector3 screenPoint,out RaycastHit hit){
		int layerMask = 1 << LayerMask.NameToLayer("BG") | 1 << LayerMask.NameToLayer ("Objects");
		return Physics.Raycast( Camera.main.ScreenPointToRay (screenPoint), out hit, 9999, layerMask);
	}

	/// <summary>
	/// The int goes straight to Physics.Raycast as a layer mask, not a layer index, as
	/// raycastGround shows.
	/// </summary>
	protected bool raycast(Vector3 screenPoint,out RaycastHit hit,int layer){
		return Physics.Raycast( Camera.main.ScreenPointToRay (screenPoint), out hit, 9999, layer);
	}

	protected bool raycastGround(Vector3 screenPoint,out RaycastHit hit){
		int layerMask = 1 << LayerMask.NameToLayer("BG");
		return raycast(screenPoint,out hit,layerMask);
	}
	/// <summary>
	/// Readiness from 0 to 1. The base weapon reports 1, and NuclearSystem overrides it with its
	/// cooldown.
	/// </summary>
	public virtual float getProgress(){
		return 1;
	}
	public bool isActivated(){
		return _isActivated;
	}
	public GameObject createTapEffect(GameObject source,RaycastHit hit){
		GameObject newObject = GameObject.Instantiate(source);
		newObject.transform.position = hit.point;
		// The effect's up axis follows the surface normal, and the prefab's own scale is
		// reapplied.
		newObject.transform.up = hit.normal;
		newObject.transform.localScale = source.transform.localScale;
		return newObject;
	}
}
