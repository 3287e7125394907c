/*
 * Each LateUpdate pulls every live particle toward the target: it copies the particles out,
 * converts each position into world space, adds a world-space step toward the target converted
 * back into the simulation space, and writes them all back. Start must run first to cache the
 * system.
 */
using UnityEngine;

public class ParticleSeek : MonoBehaviour {
	public Transform target;
    private ParticleSystem ps;
    /// <summary>
    /// Speed added per second of frame time; with force 10 and a 0.02 s frame, each particle gains
    /// 0.2 units of speed toward the target.
    /// </summary>
    public float force = 10.0f;

    void Start() {
        ps = GetComponent<ParticleSystem>();
    }

    void LateUpdate() {
        // Get particle positions as a managed array
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.particleCount];
        ps.GetParticles(particles);

        // Update velocity toward the target
        for (int i = 0; i < particles.Length; i++) {
            var particle = particles[i];

            Vector3 particleWorldPos;
            if (ps.main.simulationSpace == ParticleSystemSimulationSpace.Local) {
                particleWorldPos = transform.TransformPoint(particle.position);
            } else if (ps.main.simulationSpace == ParticleSystemSimulationSpace.Custom) {
                particleWorldPos = ps.main.customSimulationSpace.TransformPoint(particle.position);
            } else {
                particleWorldPos = particle.position;
            }

            // Normalizing makes the pull the same strength at any distance.
            Vector3 dir = (target.position - particleWorldPos).normalized;
            Vector3 vel = dir * force * Time.deltaTime;
            // The velocity is kept in the simulation space, like the position.
            if (ps.main.simulationSpace == ParticleSystemSimulationSpace.Local) {
                vel = transform.InverseTransformVector(vel);
            } else if (ps.main.simulationSpace == ParticleSystemSimulationSpace.Custom) {
                vel = ps.main.customSimulationSpace.InverseTransformVector(vel);
            }
            particle.velocity += vel;
            
            // Particle is a struct, so the changed copy must be stored back into the array.
            particles[i] = particle;
        }

        // Apply particles to particle system
        ps.SetParticles(particles, particles.Length);
    }
}
