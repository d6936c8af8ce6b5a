/*
 * A pooled tracker for a group of IAnimation objects that collects their events and detects when
 * all have finished. Monitor or Play hands an animation to the sequence as pending. ScanEvents and
 * CheckFinished first move pending animations into the active list, and they loop so that
 * animations added during a pass, such as by a finish handler in CheckFinished, are handled in the
 * same call. CheckFinished runs registered finish handlers, releases finished animations from the
 * sequence and removes them. Cleanup empties every list so a pooled instance starts fresh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RalteNex;

public class AnimationSequence : PooledObject<AnimationSequence, object>
{
#region Private Members
	#region Runtime State
	private List<IAnimation> _pendingAnimations;
	private List<IAnimation> _activeAnimations;
	private List<string> _currentEvents;
	private int _lastFrameScanned;
	private List<KeyValuePair<IAnimation, Action<AnimationSequence, IAnimation>>> _finishEvents;
	#endregion
#endregion

#region Public Properties
	public bool isFinished	{ get; set; }
	public List<string> currentEvents { get { return _currentEvents; } }
#endregion

#region Static Methods
	public static AnimationSequence Acquire()
	{
		return AcquireInternal(null);
	}
#endregion

#region Public Methods
	protected override void Initialize(object data)	{
		base.Initialize(data);
	}

	protected override void Cleanup() {
		if (_pendingAnimations != null) {
			_pendingAnimations.Clear();
		}
		if (_activeAnimations != null) {
			_activeAnimations.Clear();
		}
		if (_currentEvents != null) {
			_currentEvents.Clear();
		}
		if (_finishEvents != null) {
			_finishEvents.Clear();
		}
		isFinished = false;
		_lastFrameScanned = 0;
	}

	/// <summary>
	/// Owner and target are set before Monitor and Play so the animation has both when it starts.
	/// </summary>
	public void Play(IAnimation animation, CreatureStack owner, FieldTile target)
	{
		if (animation == null)
		{
			return;
		}
		animation.SetOwner(owner);
		animation.SetTarget(target);
		Monitor(animation);
		animation.Play();
	}

	public void Monitor(IAnimation animation)
	{
		if (animation == null)
		{
			return;
		}
		// Lets the animation prepare for being tracked: AnimationChain acquires its own sequence
		// there, and EnumeratorAnimation takes a retain.
		animation.SetAnimationSequence(this);
		if (_pendingAnimations == null)
		{
			_pendingAnimations = new List<IAnimation>(1);
		}
		_pendingAnimations.Add(animation);
	}

	public void Finished(IAnimation animation, System.Action<AnimationSequence, IAnimation> handler)
	{
		if (animation == null || handler == null)
		{
			return;
		}
		// Handlers are accepted only for animations this sequence tracks; several handlers for one
		// animation are all kept, and each runs once.
		if ((_pendingAnimations == null || !_pendingAnimations.Contains(animation)) &&
			(_activeAnimations == null || !_activeAnimations.Contains(animation)))
		{
			return;
		}
		if (_finishEvents == null)
		{
			_finishEvents = new List<KeyValuePair<IAnimation, System.Action<AnimationSequence, IAnimation>>>(2);
		}
		_finishEvents.Add(new KeyValuePair<IAnimation, System.Action<AnimationSequence, IAnimation>>(animation, handler));
	}

	public bool ScanEvents()
	{
		_lastFrameScanned = Time.frameCount;
		if (_currentEvents != null)
		{
			_currentEvents.Clear();
		}
		int activeIndex = 0;
		while (true)
		{
			if (_pendingAnimations != null && _pendingAnimations.Count > 0)
			{
				if (_activeAnimations == null)
				{
					_activeAnimations = new List<IAnimation>(_pendingAnimations);
				}
				else
				{
					_activeAnimations.AddRange(_pendingAnimations);
				}
				_pendingAnimations.Clear();
			}
			if (_activeAnimations == null)
			{
				return false;
			}
			// Scanning runs from the end, so events come out in reverse order of monitoring: if A
			// then B were monitored and both report an event, currentEvents holds B's event, then
			// A's. Later passes cover only the entries merged since the previous pass.
			for (int i = _activeAnimations.Count - 1; i >= activeIndex; i--)
			{
				IAnimation animation = _activeAnimations[i];
				if (animation != null)
				{
					string e = animation.currentEvent;
					if (e != null)
					{
						if (_currentEvents == null)
						{
							_currentEvents = new List<string>(1);
						}
						_currentEvents.Add(e);
					}
				}
			}
			activeIndex = _activeAnimations.Count;
			if (_pendingAnimations == null || _pendingAnimations.Count == 0)
			{
				break;
			}
		}
		return (_currentEvents != null && _currentEvents.Count > 0);
	}

	public bool CheckFinished()
	{
		int activeIndex = 0;
		while (true)
		{
			if (_pendingAnimations != null && _pendingAnimations.Count > 0)
			{
				if (_activeAnimations == null)
				{
					_activeAnimations = new List<IAnimation>(_pendingAnimations);
				}
				else
				{
					_activeAnimations.AddRange(_pendingAnimations);
				}
				_pendingAnimations.Clear();
			}
			if (_activeAnimations == null)
			{
				return true;
			}
			for (int i = _activeAnimations.Count - 1; i >= activeIndex; i--)
			{
				IAnimation animation = _activeAnimations[i];
				if (animation == null || animation.isFinished)
				{
					if (animation != null && _finishEvents != null && _finishEvents.Count > 0)
					{
						// Runs and removes every handler registered for this animation; j advances
						// only past entries that are kept.
						for (int j = 0; j < _finishEvents.Count; )
						{
							var e = _finishEvents[j];
							if (e.Key == animation)
							{
								if (e.Value != null)
								{
									e.Value(this, animation);
								}
								_finishEvents.RemoveAt(j);
							}
							else
							{
								j++;
							}
						}
					}
					// Releasing here is what lets animations stop themselves or return pooled
					// objects once they are done.
					animation.ReleaseAnimationSequence(this);
					_activeAnimations.RemoveAt(i);
				}
			}
			activeIndex = _activeAnimations.Count;
			if (_pendingAnimations == null || _pendingAnimations.Count == 0)
			{
				break;
			}
		}
		// Any handlers still registered are dropped once no animation remains.
		if (_activeAnimations.Count == 0 && _finishEvents != null)
		{
			_finishEvents.Clear();
		}
		return (_activeAnimations.Count == 0);
	}
#endregion
}
