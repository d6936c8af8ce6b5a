/*
 * Removes this game object once its particle system is no longer alive.
 */
using UnityEngine;

public class DestroyParticles : MonoBehaviour
{
	private ParticleSystem particles;

	void Start()
	{
		particles = particleSystem;
	}

	void Update()
	{
		if (particles != null && particles.IsAlive() == false)
		{
			Destroy(gameObject);
		}
	}
}
