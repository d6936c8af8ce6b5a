/*
 * Removes this component at Start and leaves its game object in place.
 */
using UnityEngine;

public class PhoneOffset : MonoBehaviour
{
	public Vector2 offset;

	void Start()
	{
		Destroy(this);
	}
}
