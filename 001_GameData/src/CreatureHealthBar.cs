/*
 * Drives a health bar whose top sprite is cropped from the right to show value, a fraction clamped
 * to 0–1; for example, 0.25 on a 100-wide sprite crops 75. Cropping waits until Start has run, and
 * Start applies any value stored earlier, so a value set before Start still shows.
 */
using UnityEngine;

#region CreatureHealthBar
public class CreatureHealthBar : MonoBehaviour
{
    public PPCroppedSprite top;
    public PPCroppedSprite bottom;
    public PPOpacityController opacity;

    private float _value;
    private bool _isStarted;
    
    public float value {
        get { return _value; }
        set
        {
            value = Mathf.Clamp01(value);
            if (value == _value)
            {
                return;
            }
            _value = value;
            if (!_isStarted)
            {
                return;
            }
            top.crop.right = Mathf.FloorToInt(top.width * (1f - _value));
            top.UpdateCrop();
        }
    }
    
    public void Start ()
    {
        if (_isStarted)
        {
            return;
        }
        _isStarted = true;
        top.Start();
        top.crop.right = Mathf.FloorToInt(top.width * (1f - _value));
        top.UpdateCrop();
    }
}
#endregion
