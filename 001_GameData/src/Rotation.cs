/*
 * Spins the object about z at speed degrees per second.
 */
using UnityEngine;

public class Rotation : MonoBehaviour
{
	public float speed;
	
	Transform _t;

	void Awake()
	{
		_t = transform;
	}

	void Update()
	{
		_t.Rotate(Vector3.forward, this.speed * Time.deltaTime);
	}
}
