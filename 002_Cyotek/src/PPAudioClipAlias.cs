/*
 * A sound named by alias in an inspector field; an empty alias is no sound.
 */
using System;

[Serializable]
public class PPAudioClipAlias
{
	public string alias;

	public PPSound RequestSound()
	{
		return PPSoundManager.current.RequestSound(alias);
	}
}
