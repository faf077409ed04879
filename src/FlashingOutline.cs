/*
 * Swaps the first renderer slot that holds originalMaterial for a private copy, so other users of
 * that material are not affected. The copy's _OutlineColor then cycles between color1 and color2.
 * The component removes itself if there is no renderer or no matching slot.
 */
using UnityEngine;

public class FlashingOutline : MonoBehaviour {
    public Material originalMaterial;
    private Material material;
    public Color color1 = Color.white;
    public Color color2 = Color.black;
    public float period = 1;
    // Use this for initialization
    void Start () {
        var renderer = GetComponent<Renderer>();
        if (renderer == null) { Destroy(this); return; };
        var materials = renderer.sharedMaterials;
        for (int i = 0; i < materials.Length; i++) {
            if (materials[i] == originalMaterial) {
                materials[i] = material = Instantiate(originalMaterial);
                break;
            }
        }
        if (material == null) {
            Destroy(this);
        }
        renderer.sharedMaterials = materials;
    }
	
	// Update is called once per frame
	void Update () {
        // PingPong runs 0→1→0, so one colour reaches the other in period seconds and a full cycle
        // takes 2 × period.
        material.SetColor("_OutlineColor", Color.Lerp(color1, color2, Mathf.PingPong(Time.time / period, 1)));
    }
}
