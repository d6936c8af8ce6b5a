/*
 * One sound handed out by PPSoundManager under its alias, counted by its holders. There is no
 * audio device, so it is never heard.
 */
public class PPSound
{
	public readonly string alias;

	public PPSound(string alias)
	{
		this.alias = alias;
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
