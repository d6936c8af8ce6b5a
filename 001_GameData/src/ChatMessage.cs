/*
 * Shows a chat bubble with a portrait that can sit on the left or the right. Configure mirrors the
 * layout only when the side changes. It then wraps the text into content and empties the label, so
 * that TypeText in the base class can reveal the text. CanReuse and Reuse let a caller put a new
 * line into the same bubble when the portrait and side match.
 */
using UnityEngine;
using RalteNex;

public class ChatMessage: ChatMessageBase
{
  public PPSprite bubble;
  public PPSprite portrait;
  public Transform portraitTransform;
  public float portraitRightOffset;
  public Transform[] invertTransforms;

  public int wrapLength;
  
  string _portrait;
  /// <summary>
  /// Starts as left, so the first Configure call with left false mirrors the layout once.
  /// </summary>
  bool _left = true;

  public ChatMessage()
  {
  }

  public void Configure(string text, string portrait, bool left)
  {
    var position = transform.position;
    
    // Mirroring is relative to the current layout, so it must run only when the side changes;
    // running it again for the same side would flip the layout back.
    if (left != _left)
    {
      portraitTransform.Translate(0, left ? -portraitRightOffset : portraitRightOffset, 0, Space.Self);

      foreach (var t in invertTransforms)
      {
        var p = t.position;
        // Each transform is reflected about the bubble's x; for example, bubble at x 2 and child
        // at x 5 gives dx 3, and the child moves to x -1.
        var dx = p.x - position.x;
        p.x = position.x - dx;
        t.position = p;
      }
      
      bubble.scale = new Vector2(left ? 1 : -1, 1);
      this.portrait.scale = new Vector2(left ? 1 : -1, 1);
      _left = left;
    }
    
    this.content = PPText.Wrap(text, wrapLength);
    this.text.text = string.Empty;
    
    _portrait = portrait;
    this.portrait.Play(portrait);
    this.portrait.Preload();
    
    fastForward.opacity = 0;
  }

  public override bool CanReuse(string portrait, bool left)
  {
    // A bubble can be reused only when both the side and the portrait match the last Configure
    // call.
    return _left == left && _portrait == portrait;
  }

  public override void Reuse(string message)
  {
    content = PPText.Wrap(message ?? string.Empty, wrapLength);
    text.text = string.Empty;
    fastForward.opacity = 0;
  }
}
