/*
 * Weapon asset with icon, title and description; saved selections match its asset name.
 */
using UnityEngine;

public class PlayerWeaponData : ScriptableObject {

    public Sprite icon;

    public string title;

    [Multiline]
    public string description;

}
