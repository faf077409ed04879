/*
 * A damageable crisis marker whose hp comes from its CrisisData, shown by an icon in the crisis
 * UI. Enabled instances are kept in the static list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RepulsiveObject : MonoBehaviour {
    public static List<RepulsiveObject> list = new List<RepulsiveObject>();
    public CrisisData data;
    public Object relative;
    public float hp = 1;
    private Image icon;
    void Start() {
        // The data's hp replaces the field's default of 1.
        hp = data.hp;
        icon = new GameObject(data.name).AddComponent<Image>();
        icon.gameObject.AddComponent<CrisisIcon>();
        icon.sprite = data.icon;
        icon.transform.SetParent(GameController.instance.uiLibrary.crisisIcons.transform);
        // SetParent keeps the world transform, so the scale is reset to one under the UI
        // container.
        icon.transform.localScale = Vector3.one;
    }

    void OnEnable() {
        list.Add(this);
    }

    void OnDisable() {
        list.Remove(this);
    }

    public void damage(float value) {
        hp -= value;
        // Only the hit that takes hp to zero pays out; later hits in the same frame find it gone.
        if (hp <= 0 && hp + value > 0) {
            GameController.instance.score += data.score;
            GameController.instance.happiness += data.happinessEarn;
            Instantiate(Resources.Load("Prefabs/Smoke"), transform.position + transform.up * 4, Quaternion.identity);
            // Only this component is destroyed, not its GameObject; OnDestroy then removes the
            // icon.
            Destroy(this);
        }
    }
    void OnDestroy() {
        if (icon) {
            Destroy(icon.gameObject);
        }
        if (relative && relative is ObjectData) {
            // When the marker stands for an ObjectData, the CountryBall on the same object drops
            // that object type.
            GetComponent<CountryBall>().removeObject((relative as ObjectData).objectType);
        }
    }
}
