/*
 * Pulls the live particles of a given particle system toward this object's position every frame
 * and switches itself off once the system has no live particles left. Attract stores the system
 * and activates the GameObject, and OnDisable clears the reference, so each burst needs a new
 * Attract call.
 */
using UnityEngine;

public class CoinParticleAttractor : MonoBehaviour
{
    [SerializeField]
    private float attraction = 2;

    private ParticleSystem system;
    private ParticleSystem.Particle[] particles;

    public void Attract(ParticleSystem particleSystem)
    {
        if (particleSystem == null)
        {
            return;
        }

        system = particleSystem;

        gameObject.SetActive(true);
    }

    /// <summary>
    /// The buffer only grows, to the system's maxParticles, and is reused across frames.
    /// </summary>
    void InitializeIfNeeded()
    {
        if (system == null)
        {
            return;
        }

        if (particles == null || particles.Length < system.main.maxParticles)
        {
            particles = new ParticleSystem.Particle[system.main.maxParticles];
        }
    }

    private void OnDisable()
    {
        system = null;
    }

    private void LateUpdate()
    {
        InitializeIfNeeded();

        if (system == null || !system.IsAlive(true))
        {
            gameObject.SetActive(false);
            return;
        }

        Vector3 position = this.transform.position;

        int particlesNotDiedCount = system.GetParticles(particles);
        for (int i = 0; i < particlesNotDiedCount; i++)
        {
            // Unscaled time keeps particles moving while Time.timeScale is 0. With attraction 2
            // and a 0.016 s frame, a particle moves 0.032 units, and MoveTowards never overshoots
            // the target.
            particles[i].position = Vector3.MoveTowards(particles[i].position, position, Time.unscaledDeltaTime * attraction);
        }

        // Only the count just read is written back, so particles past it are left unchanged.
        system.SetParticles(particles, particlesNotDiedCount);
    }
}
