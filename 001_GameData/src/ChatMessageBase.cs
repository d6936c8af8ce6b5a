/*
 * Base class for chat bubbles. Subclasses fill content with wrapped text. The TypeText coroutine
 * then reveals that text character by character by moving a fully transparent color tag through
 * the string. Any touch that begins during the reveal ends it early and shows the whole text at
 * once.
 */
using RalteNex;
using System.Collections;
using System.Text;
using UnityEngine;

public abstract class ChatMessageBase: MonoBehaviour
{
  public TextMesh text;
  public PPSprite fastForward;
  public PPOpacityController opacityController;
  
  protected string content;

  public IEnumerator TypeText(PPTouchLayer layer, float speed)
  {
    // Content of two or fewer characters skips the animation and falls through to show the full
    // text.
    if (content.Length > 2)
    {
      int i = 1;
      
      float time = 0;
      float timePerChar = 1 / speed;
      // The capacity covers the content plus both tags, so each rebuild fits in the same buffer.
      var s = new StringBuilder(this.content.Length + "<color=#00000000>".Length + "</color>".Length);

      s.Length = 0;
      // Text before index i is visible, and the rest is wrapped in a transparent color tag, so the
      // label keeps its final layout while the text is hidden.
      s.Append(this.content, 0, i);
      s.Append("<color=#00000000>");
      s.Append(this.content, i, this.content.Length - i);
      s.Append("</color>");
      text.text = s.ToString();
                
      while (true)
      {
        bool stop = false;
        foreach (var t in layer.Touches)
        {
          if (t.State == PPTouchState.Began)
          {
            stop = true;
            break;
          }
        }

        if (stop)
        {
          break;
        }
        
        // Converts elapsed time into whole characters; for example, speed 20 gives 0.05 s per
        // character, and time 0.12 gives advance 2 with 0.02 carried over.
        int advance = 0;
        while (time >= timePerChar)
        {
          advance += 1;
          time -= timePerChar;
        }

        for (int j = 0; j < advance; ++j)
        {
          // Each step also skips whitespace, so spaces and line breaks cost no time; i can end up
          // past content.Length.
          do
          {
            ++i;
          } while (i < this.content.Length && char.IsWhiteSpace(this.content, i));
        }

        // Once every character is revealed the loop ends, and the line after the loop sets the
        // untagged content.
        if (i >= this.content.Length)
        {
          break;
        }

        if (advance > 0)
        {
          s.Length = 0;
          s.Append(this.content, 0, i);
          s.Append("<color=#00000000>");
          s.Append(this.content, i, this.content.Length - i);
          s.Append("</color>");
          text.text = s.ToString();
        }

        yield return null;
        time += Time.deltaTime;
      }
    }

    // Reached on completion, on a touch, or for short content; in each case the full text is shown
    // without tags.
    text.text = this.content;
    yield return null;
  }

  public void ShowFastForward()
  {
    fastForward.opacity = 1;
  }

  public abstract bool CanReuse(string portrait, bool left);
  public abstract void Reuse(string message);
}
