/*
 * Plays a particle effect kept as a prototype (reference): the first Play makes a copy of it as a
 * child of this object, and Play, Stop, Clear and IsAlive go to the copy's particle system. The
 * copy is hidden while the opacity controller hands down 0.
 */
using UnityEngine;

public class ParticleReference : MonoBehaviour, IPPOpacityControllable
{
	public GameObject reference;
	public PPOpacityController opacityController;

	private GameObject _instance;
	private ParticleSystem _particles;
	private bool _visible = true;

	void IPPOpacityControllable.ControllerOpacityChanged(float value)
	{
		_visible = value > 0f;
		if (_instance != null)
		{
			_instance.SetActive(_visible);
		}
	}

	void Start()
	{
		if (opacityController != null)
		{
			opacityController.Register(this);
		}
	}

	void OnDestroy()
	{
		if (opacityController != null)
		{
			opacityController.Unregister(this);
		}
	}

	public void Play()
	{
		if (_instance == null && reference != null)
		{
			_instance = (GameObject)Instantiate(reference, transform.position, transform.rotation);
			_instance.transform.parent = transform;
			_particles = _instance.transform.GetComponentInChildren<ParticleSystem>();
			_instance.SetActive(_visible);
		}
		if (_particles != null)
		{
			_particles.Play();
		}
	}

	public void Stop()
	{
		if (_particles != null)
		{
			_particles.Stop();
		}
	}

	public bool IsAlive()
	{
		return _particles != null && _particles.IsAlive();
	}

	public void Clear()
	{
		if (_particles != null)
		{
			_particles.Clear();
		}
	}
}
