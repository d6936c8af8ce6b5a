/*
 * Shows a stack's creature count changing from one number to another. Configure fills the top and
 * bottom labels, tints both backgrounds by side and moves the object onto the stack. Play then
 * runs one coroutine that fades the top count in, grows and fades it out, and finally fades the
 * bottom count out. When the object ends or is stopped it destroys itself, unless an
 * AnimationSequence has been attached; in that case ReleaseAnimationSequence destroys it.
 */
using System.Collections;
using UnityEngine;

#region CreatureCountAnimation
public class CreatureCountAnimation : MonoBehaviour, IAnimation
{
    public PPTextMesh countTopText;
    public PPOpacityController countTopOpacity;
    public PPSprite countTopBackground;

    public PPTextMesh countBottomText;
    public PPOpacityController countBottomOpacity;
    public PPSprite countBottomBackground;

    private bool _isFinished = false;
    private AnimationSequence _animations = null;
    
    /// <summary>
    /// Marks the animation finished at once. Without an attached sequence the object is destroyed
    /// here; otherwise removal waits for ReleaseAnimationSequence.
    /// </summary>
    void IAnimation.Stop()
    {
        _isFinished = true;
        StopAllCoroutines();

        if (_animations == null)
        {
            Destroy(gameObject);
        }
    }

    public bool isFinished
    {
        get
        {
            return _isFinished;
        }
    }

    public string currentEvent
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// Call this before Play. The backgrounds use the red sprite for right-side players and blue
    /// otherwise, and the object takes the stack's x and y at depth 40.
    /// </summary>
    public void Configure (CreatureStack stack, int from, int to)
    {
        countTopText.textMesh.text = from.ToString();
        countBottomText.textMesh.text = to.ToString();
        bool rs = stack.player.onRightSide;
        countTopBackground.Play(rs ? "fight_units_red" : "fight_units_blue");
        countBottomBackground.Play(rs ? "fight_units_red" : "fight_units_blue");
        Vector3 p = stack.transform.position;
        p.z = 40f;
        transform.position = p;
    }

    public void SetAnimationSequence(AnimationSequence animationSequence)
    {
        _animations = animationSequence;
    }

    public void SetOwner(CreatureStack stack)
    {
        // Do nothing
    }

    public void SetTarget(FieldTile tile)
    {
        // Do nothing
    }

    public void ReleaseAnimationSequence(AnimationSequence animationSequence)
    {
        Destroy(gameObject);
    }
	
    public void Play ()
    {
        // The coroutine is started by name; Stop ends it through StopAllCoroutines.
        StartCoroutine("Logic");
    }
    
    private IEnumerator Logic ()
    {
        // Phase one, 0.25 s, fades the top count in linearly. For example, after 0.1 s time is
        // 0.15, so opacity is (0.25 - 0.15) / 0.25 = 0.4.
        float time = 0.25f;
        while (true)
        {
            yield return null;
            time -= Time.deltaTime;

            if (time <= 0f)
            {
                countTopOpacity.opacity = 1f;
                countBottomOpacity.opacity = 1f;
                break;
            }
			
            countTopOpacity.opacity = (0.25f - time) / 0.25f;
        }

        // Phase two, 0.5 s: Lerp(2, 1, time / 0.5) grows the top count from scale 1 toward 2 while
        // it fades out. Halfway, the scale is 1.5 and the opacity is 0.5.
        time = 0.5f;
        Transform t = countTopOpacity.transform;
        while (true)
        {
            yield return null;
            time -= Time.deltaTime;

            if (time <= 0f)
            {
                countTopOpacity.opacity = 0f;
                break;
            }

            float scale = Mathf.Lerp(2f, 1f, time / 0.5f);
            t.localScale = new Vector3(scale, scale, 1f);
            countTopOpacity.opacity = time / 0.5f;
        }

        // Phase three, 0.25 s, fades the bottom count out from full opacity.
        time = 0.25f;
        while (true)
        {
            yield return null;
            time -= Time.deltaTime;

            if (time <= 0f)
            {
                countBottomOpacity.opacity = 0f;
                break;
            }

            countBottomOpacity.opacity = time / 0.25f;
        }
		
        // Completion mirrors Stop: the object destroys itself only when no sequence holds it.
        _isFinished = true;

        if (_animations == null)
        {
            Destroy(gameObject);
        }
    }
}
#endregion
