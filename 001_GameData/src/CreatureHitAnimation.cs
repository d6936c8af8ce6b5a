/*
 * Plays the hit-bar animation over a damaged stack. The top sprite is cut to the new health, and
 * the middle sprite shows the lost part and shrinks toward the new health. The whole bar fades in
 * before this and out after. Configure turns health fractions into right-crop pixel amounts and
 * places the object on the stack, and Play starts the coroutine. FirstPhaseDone fires when the
 * shrink ends, and critical hits pulse the scaler during it. The object destroys itself on finish
 * or Stop unless an AnimationSequence holds it, in which case ReleaseAnimationSequence destroys
 * it.
 */
using System;
using System.Collections;
using UnityEngine;

#region CreatureHitAnimation
public class CreatureHitAnimation : MonoBehaviour, IAnimation
{
    public PPCroppedSprite top;
    public PPCroppedSprite middle;
    public PPCroppedSprite bottom;
    
    public Transform scaler;
    public PPOpacityController opacity;

    /// <summary>
    /// Invoked at the end of the shrink phase and then cleared, so it cannot fire twice.
    /// </summary>
    public Action FirstPhaseDone;

    private bool _isFinished = false;
    private AnimationSequence _animations = null;

    private float _startCrop;
    private float _stopCrop;
    private bool _critical;
    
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
    /// Forwards to the six-argument overload with from2 and to2 both equal to to.
    /// </summary>
    public void Configure (CreatureStack stack, float from, float to, bool critical)
    {
        Configure(stack, from, to, to, to, critical);
    }
    
    public void Configure (CreatureStack stack, float from, float to, float from2, float to2, bool critical)
    {
        // The sprites are started before top.width is read below.
        top.Start();
        middle.Start();
        bottom.Start();

        // Health fractions become right-crop pixels. With width 100, from 0.8 and to 0.5 give
        // _startCrop 20 and _stopCrop 50.
        _startCrop = (1f - Mathf.Clamp01(from)) * top.width;
        _stopCrop = (1f - Mathf.Clamp01(to)) * top.width;
        _critical = critical;
        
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
        StartCoroutine("Logic");
    }

    private IEnumerator Logic ()
    {
        // The shrink lasts 0.75 s per full bar width lost. In the 20-to-50 example this is 30 *
        // 0.75 / 100 = 0.225 s.
        float firstPhase = Mathf.Abs(_startCrop - _stopCrop) * 0.75f / top.width;

        int s = Mathf.FloorToInt(_startCrop);
        int e = Mathf.FloorToInt(_stopCrop);

        // The top shows only the remaining health. The middle is cut on the right at the old
        // health and on the left at width minus the new crop, so it shows just the lost segment;
        // in the example that is from 50 to 80 pixels.
        top.crop.right = e;
        top.UpdateCrop();

        middle.crop.right = s;
        middle.crop.left = Mathf.FloorToInt(middle.width) - e;
        middle.UpdateCrop();

        float time = 0.2f;
        while (true)
        {
            yield return null;
            time -= Time.deltaTime;

            if (time <= 0f)
            {
                opacity.opacity = 1f;
                break;
            }

            opacity.opacity = (0.2f - time) / 0.2f;
        }

        // Phase two moves the middle's right crop from _startCrop to _stopCrop, shrinking the lost
        // segment to nothing.
        time = 0f;
        while (true)
        {
            yield return null;
            time += Time.deltaTime;

            if (time >= firstPhase)
            {
                break;
            }

            middle.crop.right = Mathf.FloorToInt(Mathf.Lerp(_startCrop, _stopCrop, time / firstPhase));
            middle.UpdateCrop();

            if (_critical)
            {
                // PingPong over 0.5 takes the scale from 1 up to 2 at the midpoint of the phase
                // and back to 1.
                float scale = 1f + 2f * Mathf.PingPong(time / firstPhase, 0.5f);
                scaler.localScale = new Vector3(scale, scale, 1f);
            }
        }

        // The loop exits without applying a final crop step, so the middle is hidden outright
        // here.
        middle.opacity = 0f;
        if (FirstPhaseDone != null)
        {
            FirstPhaseDone();
            FirstPhaseDone = null;
        }
        if (_critical)
        {
            scaler.localScale = Vector3.one;
        }

        // Phase three fades the whole bar out over 0.2 s.
        time = 0.2f;
        while (true)
        {
            yield return null;
            time -= Time.deltaTime;

            if (time <= 0f)
            {
                opacity.opacity = 0f;
                break;
            }

            opacity.opacity = (time) / 0.2f;
        }
		
        _isFinished = true;

        if (_animations == null)
        {
            Destroy(gameObject);
        }
    }
}
#endregion
