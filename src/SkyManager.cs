/*
 * Start emits a fixed set of stars once, saves it and stops the system. Update derives a value
 * from 0 to 1 from the camera's angle to the sun-sky axis. That value drives the background shader
 * and the stars' alpha curve.
 */
using UnityEngine;

public class SkyManager : MonoBehaviour {
    public Renderer background;
    public Vector3 sunSkyAngle;
    public ParticleSystem starSystem;
    public ParticleSystem.Particle[] stars;
    public AnimationCurve starAppearCurve;
    void Start () {
        starSystem.Emit(starSystem.maxParticles);
        stars = new ParticleSystem.Particle[starSystem.maxParticles];
        starSystem.GetParticles(stars);
        starSystem.Stop();
    }
	void Update () {
        var cameraSky = Camera.main.transform.rotation * Quaternion.Euler(sunSkyAngle) * Vector3.up;
        // 0 when the rotated axis points straight up and 1 when it points straight down.
        var lerp = Vector3.Angle(Vector3.up, cameraSky) / 180;
        background.sharedMaterial.SetFloat("_Pointer", lerp);
        var color = new Color(starSystem.startColor.r, starSystem.startColor.g, starSystem.startColor.b, starAppearCurve.Evaluate(lerp));
        // Stars are shown only while the curve gives alpha above zero. When shown again, the saved
        // set is restored.
        if (color.a > 0 && !starSystem.gameObject.activeSelf) {
            starSystem.gameObject.SetActive(true);
            starSystem.SetParticles(stars, starSystem.maxParticles);
        } else if (color.a == 0 && starSystem.gameObject.activeSelf) {
            starSystem.gameObject.SetActive(false);
        }
        // Halves both colour and alpha for the tint.
        starSystem.GetComponent<ParticleSystemRenderer>().material.SetColor("_TintColor", color * 0.5f);
    }
}
