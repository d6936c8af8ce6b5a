/*
 * Destroys its own GameObject on Play and always counts as finished.
 */
using UnityEngine;

// Destroy an object
public class DestroyObjectAnimation : AnimationBase
{
	public override bool isFinished {
		get {
			return true;
		}
	}

	public override void Play()
	{
		Destroy(gameObject);
	}
}
