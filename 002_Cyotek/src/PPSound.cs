/*
 * One sound handed out by PPSoundManager under its alias, counted by its holders; its clip is the
 * one loaded by that path.
 */
using UnityEngine;

public class PPSound
{
	public readonly string alias;
	public readonly AudioClip clip;

	public PPSound(string alias)
	{
		this.alias = alias;
		clip = PPSoundManager.LoadClip(alias);
	}

	private int retainCount;

	internal PPSound Retain()
	{
		retainCount++;
		return this;
	}

	/// <summary>
	/// Returns the count left.
	/// </summary>
	internal int Release()
	{
		return --retainCount;
	}
}
