/*
 * Plays a set of particle systems and particle references, optionally after moving itself to the
 * target tile, and counts as finished once none of them is alive; it never reports an event.
 * Releasing it from a sequence stops every system and, with destroyOnStop, destroys its
 * GameObject.
 */
using UnityEngine;

public class ParticleAnimation : AnimationBase
{
	public ParticleSystem[] particles;
	public ParticleReference[] particleReferences;
	public bool destroyOnStop;
	public CreatureStackAnimationLocation moveLocation;
	public Vector3 moveOffset;
	public bool moveToTarget = true;
	
	public override string currentEvent {
		get {
			return null;
		}
	}
	
	/// <summary>
	/// Null arrays are skipped; with both null, or nothing alive, it is finished.
	/// </summary>
	public override bool isFinished {
		get {
			if (particles == null && particleReferences == null)
			{
				return true;
			}
			if (particles != null)
			{
				for (int i = 0; i < particles.Length; i++)
				{
					if (particles[i].IsAlive())
					{
						return false;
					}
				}
			}
			if (particleReferences != null)
			{
				for (int i = 0; i < particleReferences.Length; i++)
				{
					if (particleReferences[i].IsAlive())
					{
						return false;
					}
				}
			}
			return true;
		}
	}
	
	public override void ReleaseAnimationSequence(AnimationSequence animationSequence)
	{
		Stop();
	}
	
	public override void Play()
	{
		if (target != null && moveToTarget)
		{
			Vector3 pos = target.transform.position;
			// For example, a tile at (3, 2, 0) with GetZForY(2) returning 7 and moveOffset (0,
			// 0.5, 0) gives (3, 2.5, 2), plus the creature's visualHeight in y when the location
			// is Top.
			pos.z = target.field.GetZForY(pos.y) - 5;
			pos += moveOffset;
			if (target.creature != null && moveLocation == CreatureStackAnimationLocation.Top)
			{
				pos.y += target.creature.creature.visualHeight;
			}
			transform.position = pos;
		}
		if (particles != null)
		{
			for (int i = 0; i < particles.Length; i++)
			{
				particles[i].Play();
			}
		}
		if (particleReferences != null)
		{
			for (int i = 0; i < particleReferences.Length; i++)
			{
				particleReferences[i].Play();
			}
		}
	}
	
	public override void Stop()
	{
		if (particles != null)
		{
			for (int i = 0; i < particles.Length; i++)
			{
				particles[i].Stop();
			}
		}
		if (particleReferences != null)
		{
			for (int i = 0; i < particleReferences.Length; i++)
			{
				particleReferences[i].Stop();
			}
		}
		if (destroyOnStop)
		{
			Destroy(gameObject);
		}
	}
}
