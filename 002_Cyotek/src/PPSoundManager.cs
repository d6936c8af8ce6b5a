/*
 * Hands out one PPSound per alias: RequestSound raises its count and ReleaseSound lowers it, and a
 * sound nobody holds is forgotten. No audio device exists here, so nothing streams (isLoading is
 * false) and playing a sound or music does nothing. The music and sound volumes (0 to 1) persist
 * in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;

public class PPSoundManager : GlobalSingletonBehaviour<PPSoundManager>
{
	const string MusicVolumeKey = "MusicVolume";
	const string SoundVolumeKey = "SoundVolume";

	readonly Dictionary<string, PPSound> _sounds = new Dictionary<string, PPSound>();

	public bool isLoading
	{
		get { return false; }
	}

	public float musicVolume
	{
		get { return PlayerPrefs.GetFloat(MusicVolumeKey, 1f); }
		set { SetVolume(MusicVolumeKey, value); }
	}

	public float soundVolume
	{
		get { return PlayerPrefs.GetFloat(SoundVolumeKey, 1f); }
		set { SetVolume(SoundVolumeKey, value); }
	}

	static void SetVolume(string key, float value)
	{
		PlayerPrefs.SetFloat(key, Mathf.Clamp01(value));
		PlayerPrefs.Save();
	}

	public PPSound RequestSound(string alias)
	{
		if (string.IsNullOrEmpty(alias))
			return null;
		PPSound sound;
		if (!_sounds.TryGetValue(alias, out sound))
			_sounds.Add(alias, sound = new PPSound(alias));
		return sound.Retain();
	}

	public void ReleaseSound(PPSound sound)
	{
		if (sound != null && sound.Release() == 0)
			_sounds.Remove(sound.alias);
	}

	public void PlaySound(PPSound sound)
	{
	}

	public void PlaySound(PPAudioClipAlias alias)
	{
	}

	public void PlayMusic(string path, bool loop)
	{
	}

	public void StopMusic()
	{
	}
}
