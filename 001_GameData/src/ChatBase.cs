using UnityEngine;

/// <summary>
/// Chat view.
/// </summary>
public abstract class ChatBase : MonoBehaviour
{
	/// <summary>
	/// Configures the chat message and plays it.
	/// </summary>
	public abstract YieldInstruction SpeakLeft(string icon, string text, float wait = 0);
	
	/// <summary>
	/// Configures the chat message and plays it.
	/// </summary>
	public abstract YieldInstruction SpeakRight(string icon, string text, float wait = 0);
	
	/// <summary>
	/// Configures the chat message and plays it.
	/// </summary>
	public abstract YieldInstruction SpeakEmpty(string text, float wait = 0);
	
	/// <summary>
	/// Closes the chat element with an animation.
	/// </summary>
	public abstract YieldInstruction Close();
}
