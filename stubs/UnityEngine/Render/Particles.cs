// Stand-in for UnityEngine's ParticleSystem (Unity engine): keeps the particles emitted or set on it; no simulation.
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class ParticleSystem : Component {
        public struct Particle {
            public Vector3 position, velocity, rotation3D;
            public float remainingLifetime, startLifetime, startSize;
            public Color startColor;
        }
        public struct EmitParams {
            public Vector3 position, velocity;
        }
        public struct MinMaxCurve {
            public float constant;
            public float Evaluate(float time) => constant;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }
        public struct MainModule {
            internal ParticleSystem s;
            public MinMaxCurve startSize => s.startSize;
        }

        List<Particle> particles = new List<Particle>();
        public int maxParticles = 1000;
        public Color startColor = Color.white;
        public float startSpeed = 5, startSize = 1, startLifetime = 5;
        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule { s = this };
        public int particleCount => particles.Count;

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Clear() => particles.Clear();
        public void Emit(int count) => Emit(new EmitParams(), count);
        /// <summary>
        /// Particles are only stored here: none moves, ages or dies, unlike Unity. Emit(count)
        /// gives each particle zero position and velocity and never reads startSpeed, where Unity
        /// uses the shape and start settings.
        /// </summary>
        public void Emit(EmitParams p, int count) {
            for (int i = 0; i < count && particles.Count < maxParticles; i++)
                particles.Add(new Particle {
                    position = p.position, velocity = p.velocity, startColor = startColor, startSize = startSize,
                    startLifetime = startLifetime, remainingLifetime = startLifetime
                });
        }
        public int GetParticles(Particle[] target) {
            int n = System.Math.Min(target.Length, particles.Count);
            particles.CopyTo(0, target, 0, n);
            return n;
        }
        public void SetParticles(Particle[] source, int size) {
            particles.Clear();
            for (int i = 0; i < size && i < source.Length && i < maxParticles; i++) particles.Add(source[i]);
        }
    }
}
