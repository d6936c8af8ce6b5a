/*
 * Wraps another animation, loaded on first use through AnimationBase.GetAnimation, and forwards
 * every IAnimation call to it. SetTarget also moves the loaded animation onto the target tile or
 * the creature standing on it.
 */
using UnityEngine;

public class CreatureStackAnimation : AnimationBase
{
#region Public Members
	public CreatureStackAnimationLocation location;
	public bool preserveZ;
	public float zOffset;
	public AnimationBase animation;
#endregion

#region Private Members
	#region Runtime State
	private AnimationBase _loadedAnimation;
	#endregion
#endregion

#region Public Properties
	public AnimationBase loadedAnimation {
		get {
			if (_loadedAnimation == null)
			{
				_loadedAnimation = AnimationBase.GetAnimation(animation);
			}
			return _loadedAnimation;
		}
	}
#endregion

#region IAnimation Interface
	public override string currentEvent {
		get {
			return loadedAnimation.currentEvent;
		}
	}

	public override bool isFinished {
		get {
			return loadedAnimation.isFinished;
		}
	}

	public override void Play()
	{
		loadedAnimation.Play();
	}

	public override void Stop()
	{
		loadedAnimation.Stop();
	}

	public override void SetAnimationSequence(AnimationSequence animationSequence)
	{
		loadedAnimation.SetAnimationSequence(animationSequence);
	}

	public override void ReleaseAnimationSequence(AnimationSequence animationSequence)
	{
		loadedAnimation.ReleaseAnimationSequence(animationSequence);
	}

	public override void SetOwner(CreatureStack stack)
	{
		loadedAnimation.SetOwner(stack);
	}

	public override void SetTarget(FieldTile tile)
	{
		loadedAnimation.SetTarget(tile);
		// Expects a non-null tile. For example, a creature at (2, 1, 10) with visualHeight 1.5,
		// location Top and zOffset -1 places the animation at (2, 2.5, 9). With preserveZ, the z
		// value stays wherever the loaded animation already was.
		Vector3 pos = tile.creature != null ? tile.creature.creature.transform.position : tile.transform.position;
		if (location == CreatureStackAnimationLocation.Top && tile.creature != null)
		{
			pos.y += tile.creature.creature.visualHeight;
		}
		if (preserveZ)
		{
			pos.z = loadedAnimation.transform.position.z;
		}
		else
		{
			pos.z += zOffset;
		}
		loadedAnimation.transform.position = pos;
	}
#endregion
}
