/*
 * Names the available easing curves and declares the delegate shape they share, taking start, end
 * and a progress value and returning a float. WorldMapView calls Easings.easeInOutCubic in this
 * argument order, passing a 0 to 1 fraction as value.
 */
using UnityEngine;

public enum EasingType
{
	linear, clerp, spring, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easePunchSinus, easeInElastic, easeOutElastic, easeInOutElastic
}

public delegate float EasingFunc(float start, float end, float value);
