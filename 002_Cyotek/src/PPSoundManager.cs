/*
 * Hands out one PPSound per alias: RequestSound raises its count and ReleaseSound lowers it, and a
 * sound nobody holds is forgotten. Sounds play once through one AudioSource, music (a clip loaded
 * by path) loops or not through another; the clips load at once, so isLoading is false. The music
 * and sound volumes (0 to 1) persist in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;

public class PPSoundManager : GlobalSingletonBehaviour<PPSoundManager>
{
	const string MusicVolumeKey = "MusicVolume";
	const string SoundVolumeKey = "SoundVolume";

	readonly Dictionary<string, PPSound> _sounds = new Dictionary<string, PPSound>();
	AudioSource _music;
	AudioSource _effects;

	public override void DoAwake()
	{
		_music = gameObject.AddComponent<AudioSource>();
		_music.volume = musicVolume;
		_effects = gameObject.AddComponent<AudioSource>();
	}

	internal static AudioClip LoadClip(string path)
	{
		return Resources.Load(path, typeof(AudioClip)) as AudioClip;
	}

	public bool isLoading
	{
		get { return false; }
	}

	public float musicVolume
	{
		get { return PlayerPrefs.GetFloat(MusicVolumeKey, 1f); }
		set { SetVolume(MusicVolumeKey, value); _music.volume = musicVolume; }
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
		if (sound != null)
			_effects.PlayOneShot(sound.clip, soundVolume);
	}

	public void PlaySound(PPAudioClipAlias alias)
	{
		if (alias != null && !string.IsNullOrEmpty(alias.alias))
			_effects.PlayOneShot(LoadClip(alias.alias), soundVolume);
	}

	public void PlayMusic(string path, bool loop)
	{
		_music.clip = LoadClip(path);
		_music.loop = loop;
		_music.Play();
	}

	public void StopMusic()
	{
		_music.Stop();
	}
}
