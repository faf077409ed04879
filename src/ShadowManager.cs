/*
 * Each frame, draws one particle shadow for every entry in ShadowObject.list. The array is rebuilt
 * to the list's current size and replaces all existing particles.
 */
using UnityEngine;

public class ShadowManager : MonoBehaviour {
    private ParticleSystem particleSys;
    public Vector3 angle;
    public float ground = 68f;
    void Start() {
        particleSys = GetComponent<ParticleSystem>();
    }
    void Update() {
        var particles = new ParticleSystem.Particle[ShadowObject.list.Count];
        for (int i = 0; i < ShadowObject.list.Count; i++) {
            var obj = ShadowObject.list[i];
            var trans = ShadowObject.list[i].transform;
            var p = new ParticleSystem.Particle {
                startColor = particleSys.startColor,
                remainingLifetime = 1,
                startLifetime = 1,
                startSize = obj.size * trans.transform.localScale.x,
                rotation3D = (Quaternion.FromToRotation(Vector3.up, trans.position) * Quaternion.Euler(angle)).eulerAngles,
                position = trans.position.normalized * ground
            };
            particles[i] = p;
        }
        particleSys.SetParticles(particles, particles.Length);
    }
}
