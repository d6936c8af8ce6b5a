/*
 * Runs a set of animations linked by named events. Play starts startAnimations in a privately
 * acquired AnimationSequence. If anything was started or time events exist, it starts the Process
 * coroutine, which each frame feeds events reported by child animations and due timeEvents through
 * ProcessEvent. ProcessEvent may start more animations and may publish one renamed event as this
 * chain's currentEvent. The chain finishes once the sequence is empty and every time event has
 * fired.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimationChain : AnimationBase
{
#region Public Members
	public AnimationBase[] startAnimations;
	public AnimationChainTimeEvent[] timeEvents;
	public AnimationChainEvent[] events;
	public AnimationChainEventOutput[] output;
	public string pauseOnEvent;
	public bool destroyOnFinish;
#endregion

#region Private Members
	#region Runtime State
	private bool _isFinished;
	private string _currentEvent;
	private List<IAnimation> _animations = new List<IAnimation>(2);

	private AnimationSequence _animationSequence;
	private List<AnimationChainTimeEvent> _timeEvents;
	private bool _isPlaying;
	#endregion
#endregion

#region IAnimation Interface
	public override bool isFinished {
		get {
			return _isFinished;
		}
	}

	public override string currentEvent {
		get {
			return _currentEvent;
		}
	}

	public override void Play()
	{
		if (_animationSequence == null)
		{
			_animationSequence = AnimationSequence.Acquire();
		}
		bool hasAnimations = false;
		if (startAnimations != null)
		{
			for (int i = 0; i < startAnimations.Length; i++)
			{
				AnimationBase animation = AnimationBase.GetAnimation(startAnimations[i]);
				if (animation != null)
				{
					_animations.Add(animation);
					_animationSequence.Play(animation, owner, target);
					hasAnimations = true;
				}
			}
		}
		// With nothing started and no time events, the chain finishes at once, without a coroutine
		// and with no event.
		if (hasAnimations || (timeEvents != null && timeEvents.Length > 0))
		{
			_isFinished = false;
			StartCoroutine("Process");
		}
		else
		{
			_currentEvent = null;
			_isFinished = true;
		}
	}

	public override void Stop()
	{
		if (_isPlaying)
		{
			StopCoroutine("Process");
			_isPlaying = false;
		}
		foreach (IAnimation animation in _animations)
		{
			animation.Stop();
		}
		_animations.Clear();
		if (_animationSequence != null)
		{
			_animationSequence.Release();
			_animationSequence = null;
		}
	}

	public override void SetAnimationSequence(AnimationSequence animationSequence)
	{
		base.SetAnimationSequence(animationSequence);
		if (_animationSequence == null)
		{
			_animationSequence = AnimationSequence.Acquire();
		}
	}

	public override void ReleaseAnimationSequence(AnimationSequence animationSequence)
	{
		base.ReleaseAnimationSequence(animationSequence);
		if (_isPlaying)
		{
			StopCoroutine("Process");
			_isPlaying = false;
		}
		if (_animationSequence != null)
		{
			_animationSequence.Release();
			_animationSequence = null;
		}
	}

#endregion

#region Private Methods
	private IEnumerator Process()
	{
		_isPlaying = true;
		float time = 0;
		bool checkSequence = true;
		if (timeEvents != null && timeEvents.Length > 0)
		{
			if (_timeEvents == null)
			{
				_timeEvents = new List<AnimationChainTimeEvent>(timeEvents.Length);
			}
			else
			{
				_timeEvents.Clear();
			}
			_timeEvents.AddRange(timeEvents);
			// The sort is descending by time: entries at 0.5, 0 and 1.2 become 1.2, 0.5, 0, so the
			// loop below takes due entries from the end and stops at the first one not yet due.
			_timeEvents.Sort((AnimationChainTimeEvent a, AnimationChainTimeEvent b) =>
			{
				if (a.time < b.time)
				{
					return 1;
				}
				else if (a.time > b.time)
				{
					return -1;
				}
				return 0;
			});
		}
		while (true)
		{
			// A published event lasts one frame; each pass starts with none.
			_currentEvent = null;
			// Handle events from other animations.
			if (checkSequence && _animationSequence.ScanEvents())
			{
				for (int j = 0; j < _animationSequence.currentEvents.Count; j++)
				{
					string curEvent = _animationSequence.currentEvents[j];
					ProcessEvent(curEvent);
				}
			}
			// Handle own time events.
			if (_timeEvents != null && _timeEvents.Count > 0)
			{
				// In the first pass time is 0, so only entries at 0 fire. An entry with an empty
				// name is removed without raising an event.
				for (int j = _timeEvents.Count - 1; j >= 0; j--)
				{
					AnimationChainTimeEvent timeEvent = _timeEvents[j];
					if (timeEvent.time <= time)
					{
						if (!string.IsNullOrEmpty(timeEvent.name))
						{
							ProcessEvent(timeEvent.name);
						}
						_timeEvents.RemoveAt(j);
					}
					else
					{
						break;
					}
				}
			}
			if (!checkSequence || _animationSequence.CheckFinished()){
				if (_timeEvents == null || _timeEvents.Count == 0)
				{
					_isFinished = true;
					_isPlaying = false;
					if (destroyOnFinish)
					{
						// isFinished is already true for one frame before the GameObject is
						// destroyed.
						yield return null;
						Destroy(gameObject);
					}
					yield break;
				}
			}

			yield return null;
			time += Time.deltaTime;
		}
	}

	/// <summary>
	/// Every events entry with a matching name starts its animation, so one event can start
	/// several. Only the first matching output entry is used, and only if nothing was published yet
	/// this frame, so the first event processed wins. Its output string replaces the name unless
	/// empty.
	/// </summary>
	private void ProcessEvent(string e)
	{
		if (events != null)
		{
			for (int i = 0; i < events.Length; i++)
			{
				AnimationChainEvent curEvent = events[i];
				if (e == curEvent.name)
				{
					AnimationBase animation = AnimationBase.GetAnimation(curEvent.animation);
					if (animation != null)
					{
						_animations.Add(animation);
						_animationSequence.Play(animation, owner, target);
					}
				}
			}
		}

		if (_currentEvent == null && output != null)
		{
			for (int i = 0; i < output.Length; i++)
			{
				AnimationChainEventOutput curOutput = output[i];
				if (e == curOutput.name)
				{
					_currentEvent = !string.IsNullOrEmpty(curOutput.output) ? curOutput.output : curOutput.name;
					break;
				}
			}
		}
	}
#endregion
}

[System.Serializable]
public class AnimationChainEvent
{
	public string name;
	public AnimationBase animation;
}

[System.Serializable]
public class AnimationChainTimeEvent
{
	public string name;
	[Range(0, float.MaxValue)]	public float time;
}

[System.Serializable]
public class AnimationChainEventOutput
{
	public string name;
	public string output;
}
