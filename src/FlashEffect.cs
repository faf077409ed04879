/*
 * Overlays a fading alpha-blended material on an object's renderer for a short time. create either
 * restarts an existing flash or adds a new component, whose Start then sets life. Update
 * re-appends the overlay every frame if it is missing, fades it and removes the component when
 * life runs out. OnDestroy strips the overlay back off.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlashEffect : MonoBehaviour {
    private Renderer renderer;
    private Material material;
    public float lifespan = 0;
    public float life = 0;
    public static FlashEffect create(GameObject target, float lifespan) {
        FlashEffect result = target.GetComponent<FlashEffect>();
        if (result) {
            // An existing flash restarts from full life with the new lifespan.
            result.life = lifespan;
        } else {
            result = target.AddComponent<FlashEffect>();
        }
        result.lifespan = lifespan;
        return result;
    }
    // Use this for initialization
    void Start () {
        life = lifespan;
        CountryBallBase ball = GetComponent<CountryBallBase>();
        if (ball) {
            renderer = ball.renderer;
        } else {
            renderer = GetComponentInChildren<Renderer>();
        }
        if (renderer == null) { Destroy(this); }
        material = new Material(Shader.Find("Particles/Alpha Blended"));
    }
	
	// Update is called once per frame
	void Update () {
        life -= Time.deltaTime;
        if (renderer && life < 0) {
            Destroy(this);
        }
        // Alpha falls from 0.5 to 0 over lifespan. With lifespan 0.5 and life 0.25, alpha is 0.25.
        material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f * life / lifespan));
        var list = new List<Material>();
        list.AddRange(renderer.sharedMaterials);
        var count = 0;
        for (int i = 0; i < list.Count; i++) {
            if (list[i] == material) { count++;}
        }
        var countRequired = 1;
        // Adds the overlay only when it is absent, so repeated frames never stack copies.
        for (int i = 0; i < countRequired - count; i++) {
            list.Add(material);
        }
        renderer.sharedMaterials = list.ToArray();
	}

    // The overlay material is taken off the renderer and destroyed with the flash.
    void OnDestroy () {
        if (renderer) {
            var list = new List<Material>(renderer.sharedMaterials);
            list.Remove(material);
            renderer.sharedMaterials = list.ToArray();
        }
        Destroy(material);
    }
}
