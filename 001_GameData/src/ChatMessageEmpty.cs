/*
 * Shows a chat bubble without a portrait. Configure and Reuse both wrap the text into content and
 * hide the label and the fast-forward marker, so the bubble is ready for TypeText.
 */
using RalteNex;
using UnityEngine;

public class ChatMessageEmpty: ChatMessageBase
{
  public int wrapLength;

  public ChatMessageEmpty()
  {
  }

  public void Configure(string text)
  {
    content = PPText.Wrap(text, wrapLength);
    this.text.text = string.Empty;
    fastForward.opacity = 0;
  }

  public override bool CanReuse(string portrait, bool left)
  {
    // Can be reused for either side, but only when no portrait is asked for.
    return string.IsNullOrEmpty(portrait);
  }

  public override void Reuse(string message)
  {
    // A null message becomes an empty string before wrapping.
    content = PPText.Wrap(message ?? string.Empty, wrapLength);
    text.text =  string.Empty;
    fastForward.opacity = 0;
  }
}
