/*
 * Wraps a Unity legacy Animation as an animation step. Play can first move the object onto the
 * target, and can raise it by the creature's visual height for the Top location. Events and
 * completion are not polled: they arrive through Event and Finished and are stored for the owner
 * to read.
 */
using UnityEngine;
using System.Collections;
using RalteNex;

public class UnityBuiltinAnimation : AnimationBase
{
	public Animation animation;
	public bool destroyOnStop;
	public bool moveToTarget;
	public CreatureStackAnimationLocation moveLocation;
	public Vector3 moveOffset;

	private bool _isFinished;
	private string _currentEvent;
	
	public override string currentEvent
	{
		get
		{
			return _currentEvent;
		}
	}

	public override bool isFinished
	{
		get
		{
			return _isFinished;
		}
	}
	
	public override void ReleaseAnimationSequence(AnimationSequence animationSequence)
	{
		if (destroyOnStop)
		{
			Destroy(gameObject);
		}
	}
	
	public override void Play()
	{
		if (target != null && moveToTarget)
		{
			Transform t = transform;
			Vector3 position = target.transform.position;
			position.z = target.field.GetZForY(position.y) - 5.0f;
			// The offset is added after the depth is set, so its z part shifts the depth computed
			// from the field.
			position += moveOffset;
                        
			if (target.creature != null && moveLocation == CreatureStackAnimationLocation.Top)
			{
				// For the Top location, the position is raised by the creature's visual height so
				// the effect plays above it.
				position.y += target.creature.creature.visualHeight;
			}

            t.position = position;
		}
		
		animation.Play();
	}
    
	public override void Stop()
	{
		animation.Stop();
	}

	public void Event(string name)
	{
		_currentEvent = name.IfEmpty(null);
	}
	
	public void Finished()
	{
		_isFinished = true;
		
		if (destroyOnStop)
		{
			// With destroyOnStop set, the object is destroyed a frame later, so it still exists
			// during the frame in which isFinished first reads true.
			StartCoroutine(DestroyOnStop());
		}
	}
	
	private IEnumerator DestroyOnStop()
	{
		yield return null;
		
		Destroy(gameObject);
	}
}
