/*
 * Lifts mushroomTop each frame at riseSpeed and rolls every live particle around a circle of
 * radius `radius`, making the cap churn.
 */
using UnityEngine;

public class NuclearExplosion : MonoBehaviour {
	public ParticleSystem mushroomTop;

	public float riseSpeed = 2;
	public float radius = 18;
	public float spinSpeed=120;

	void Update () {
		mushroomTop.transform.localPosition += new Vector3(0,riseSpeed *Time.deltaTime,0);

		int numParticlesAlive = mushroomTop.particleCount;
		ParticleSystem.Particle[] m_Particles = new ParticleSystem.Particle[numParticlesAlive];
		 
		mushroomTop.GetParticles(m_Particles);

		for (int i = 0; i < numParticlesAlive; i++) 
		{
			ParticleSystem.Particle p = m_Particles[i];
			Vector3 flatVec = p.position;
			flatVec.z = 0;
			// q turns up toward the particle's XY direction. In that frame the particle is shifted
			// down by radius, turned about X by spinSpeed*deltaTime (2 degrees at 120 and 60 fps),
			// shifted back and mapped out again.
			Quaternion q = Quaternion.FromToRotation(Vector3.up, flatVec);
			Vector3 relativePosition = Quaternion.Inverse(q)*p.position;
			relativePosition.y -= radius;
			relativePosition = Quaternion.Euler(-spinSpeed*Time.deltaTime,0,0)*relativePosition;
			relativePosition.y+=radius;
			p.position = q*relativePosition;
			m_Particles[i] = p;
		}

		mushroomTop.SetParticles(m_Particles, numParticlesAlive);
	}
}
