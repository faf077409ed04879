/*
 * Draws a smoke trail. Each frame it adds a point at the current position, ages all points, drops
 * the expired ones and draws the rest with a LineRenderer. Points drift by velocity plus Perlin
 * noise.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmokeLine : MonoBehaviour {
    public List<ParticleSystem.Particle> points = new List<ParticleSystem.Particle>();
    public float turbulence;
    public Vector3 velocity;
    public int duration = 1;
    void Update() {
        var renderer = GetComponent<LineRenderer>();
        // Every point lives duration seconds, so the oldest ones sit at the front of the list.
        points.Add(new ParticleSystem.Particle() {
            position = transform.position,
            velocity = velocity,
            remainingLifetime = duration,
            startLifetime = duration
        });
        for (var i = 0; i < points.Count; i++) {
            var particle = points[i];
            particle.remainingLifetime -= Time.deltaTime;
            if (particle.remainingLifetime < 0) {
                points.RemoveAt(0);
                i--;
            } else {
                points[i] = particle;
            }
        }
        renderer.SetVertexCount(points.Count);
        for (var i = 0; i < points.Count; i++) {
            var particle = points[i];
            particle.position += particle.velocity * Time.deltaTime;
            // Perlin noise returns roughly 0 to 1, so the turbulence pushes each axis in the
            // positive direction.
            particle.position += new Vector3(Mathf.PerlinNoise(particle.position.x, Time.time),
                Mathf.PerlinNoise(particle.position.y, Time.time),
                Mathf.PerlinNoise(particle.position.z, Time.time)) * turbulence * Time.deltaTime;
            // Vertex order is reversed, so the newest point is vertex 0.
            renderer.SetPosition(points.Count - i - 1, particle.position);
            points[i] = particle;
        }
    }
}
