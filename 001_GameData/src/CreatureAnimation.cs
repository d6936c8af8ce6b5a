/*
 * Plays a named action on the owner's creature and times sound effects against it. Play keeps a
 * retained handle from SetAction, and isFinished and currentEvent are read from that handle. Awake
 * sorts sounds by delay with nulls last and requests each sound object. Play plays sounds with no
 * positive delay at once, and PlaySounds plays the rest as elapsed time reaches their delay.
 * OnDestroy releases the sound objects.
 */
using UnityEngine;
using System.Collections;
using RalteNex;

public class CreatureAnimation : AnimationBase
{
#region Public Members
	[CreatureAnimation]	public string animationName;
	public CreatureAnimationSoundEvent[] sounds;
#endregion

#region Private Members
	#region Runtime State
	private IAnimation _cookie;
	private bool _playingSounds;
	private int _soundIndex = -1;
	#endregion
#endregion

#region IAnimation Interface
	public override bool isFinished {
		get {
			return _cookie == null || _cookie.isFinished;
		}
	}

	public override string currentEvent {
		get {
			return _cookie != null ? _cookie.currentEvent : null;
		}
	}

	public override void Play()
	{
		_cookie = owner.creature.SetAction(animationName).Retain();

		if (sounds != null && sounds.Length > 0)
		{
			_soundIndex = -1;
			for (int i = 0; i < sounds.Length; i++)
			{
				CreatureAnimationSoundEvent soundEvent = sounds[i];
				if (soundEvent == null)
				{
					break;
				}
				// With delays 0, 0.3 and 0.5, the first sound plays here and _soundIndex becomes
				// 1. PlaySounds then plays 0.3 once elapsed time reaches it, and 0.5 later.
				if (soundEvent.delay > 0)
				{
					_soundIndex = i;
					break;
				}
				PPSoundManager.current.PlaySound(soundEvent.soundObject);
			}
			if (_soundIndex >= 0)
			{
				StartCoroutine("PlaySounds");
			}
		}
	}

	public override void Stop()
	{
		// The coroutine is stopped before the handle is released because it reads _cookie on every
		// frame.
		if (_playingSounds)
		{
			StopCoroutine("PlaySounds");
			_playingSounds = false;
		}
		if (_cookie != null)
		{
			_cookie.Release();
			// A null handle makes isFinished report true after Stop.
			_cookie = null;
		}
	}

	public override void SetOwner(CreatureStack stack)
	{
		owner = stack;
	}

	public override void ReleaseAnimationSequence(AnimationSequence animationSequence)
	{
		Stop();
	}
#endregion

#region Private Methods
	void Awake()
	{
		if (sounds != null)
		{
			System.Array.Sort(sounds, (CreatureAnimationSoundEvent a, CreatureAnimationSoundEvent b) =>
			{
				if (a == null)
				{
					if (b == null)
					{
						return 0;
					}
					return 1;
				}
				if (b == null)
				{
					return -1;
				}
				return a.delay < b.delay ? -1 : a.delay > b.delay ? 1 : 0;
			});
			foreach (CreatureAnimationSoundEvent soundEvent in sounds)
			{
				if (soundEvent == null)
				{
					break;
				}
				soundEvent.soundObject = PPSoundManager.current.RequestSound(soundEvent.sound);
			}
		}
	}

	void OnDestroy()
	{
		if (sounds != null)
		{
			foreach (CreatureAnimationSoundEvent soundEvent in sounds)
			{
				if (soundEvent == null)
				{
					continue;
				}
				PPSoundManager.current.ReleaseSound(soundEvent.soundObject);
				soundEvent.soundObject = null;
			}
		}
	}

	IEnumerator PlaySounds()
	{
		_playingSounds = true;
		float time = 0;
		// Ends when the action finishes, even if later sounds have not played, or when no sound
		// remains.
		while (!_cookie.isFinished && _soundIndex >= 0)
		{
			yield return null;
			time += Time.deltaTime;
			int newIndex = -1;
			for (int i = _soundIndex; i < sounds.Length; i++)
			{
				CreatureAnimationSoundEvent s = sounds[i];
				if (s == null)
				{
					break;
				}
				if (s.delay > time)
				{
					newIndex = i;
					break;
				}
				PPSoundManager.current.PlaySound(s.soundObject);
			}
			_soundIndex = newIndex;
		}
		_playingSounds = false;
	}
#endregion
}

[System.Serializable]
public class CreatureAnimationSoundEvent
{
	public float delay;
	[PPSoundAlias]	public string sound;
	[System.NonSerialized]	public PPSound soundObject;
}
