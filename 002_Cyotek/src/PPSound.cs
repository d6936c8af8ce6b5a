/*
 * One sound handed out by PPSoundManager under its alias, counted by its holders. There is no
 * audio device, so playing it only counts plays.
 */
public class PPSound
{
	public readonly string alias;

	public PPSound(string alias)
	{
		this.alias = alias;
	}

	public int retainCount { get; private set; }

	public int plays { get; internal set; }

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
