/*
 * A pooled adapter that exposes an IEnumerator as an IAnimation. It is finished once the wrapped
 * enumerator runs out or Stop drops it, and it never reports events. Play does nothing, so
 * progress comes only from whatever calls MoveNext on this object. While an AnimationSequence
 * tracks it, the sequence holds a retain taken in SetAnimationSequence and given back in
 * ReleaseAnimationSequence.
 */
using UnityEngine;
using System.Collections;
using RalteNex;

public class EnumeratorAnimation : PooledObject<EnumeratorAnimation, System.Collections.IEnumerator>, System.Collections.IEnumerator, IAnimation
{
#region Private Members
	#region Runtime State
	private System.Collections.IEnumerator _enumerator;
	private bool _isFinished;
	#endregion
#endregion

#region IEnumerator Interface
	bool System.Collections.IEnumerator.MoveNext()
	{
		if (_enumerator == null)
		{
			return false;
		}
		if (!_enumerator.MoveNext())
		{
			// Dropping the exhausted enumerator is what makes isFinished true.
			_enumerator = null;
			return false;
		}
		return true;
	}

	void System.Collections.IEnumerator.Reset()
	{
		if (_enumerator != null)
		{
			_enumerator.Reset();
		}
	}

	object System.Collections.IEnumerator.Current {
		get {
			return _enumerator != null ? _enumerator.Current : null;
		}
	}
#endregion

#region IAnimation Interface
	void IAnimation.Stop ()
	{
		_enumerator = null;
	}

	public bool isFinished {
		get {
			return _enumerator == null;
		}
	}

	public string currentEvent {
		get {
			return null;
		}
	}
#endregion

#region Static Methods
	public static EnumeratorAnimation Acquire(System.Collections.IEnumerator enumerator)
	{
		// A null enumerator yields null rather than a pooled instance.
		if (enumerator == null)
		{
			return null;
		}
		return AcquireInternal(enumerator);
	}
#endregion

#region Overrides
	protected override void Initialize(System.Collections.IEnumerator data)	{
		_enumerator = data;
	}

	protected override void Cleanup() {
		_enumerator = null;
	}
#endregion

	public void SetAnimationSequence(AnimationSequence animationSequence) {
		Retain();
	}

	public void ReleaseAnimationSequence(AnimationSequence animationSequence) {
		Release();
	}

	public void SetOwner(CreatureStack stack) {
	}

	public void SetTarget(FieldTile tile) {
	}

	public void Play()
	{
	}
}
