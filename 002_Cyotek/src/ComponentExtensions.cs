/*
 * Attaches a new ValueAnimation component to a script's game object, sets its start value, stop
 * value, duration and callbacks, and returns it to the caller. The two methods differ only in how
 * Time is chosen: Animate sets it only when a controller is passed, while AnimateTime falls back
 * to the script's own time.
 */
using System;
using UnityEngine;

public static class ComponentExtensions {
    public static ValueAnimation Animate(this MonoBehaviour script, float startValue, float stopValue, float duration, Action<ValueAnimation> valueCallback, Action<ValueAnimation> finalCallback = null, TimeController time = null) {
        // Each call adds a separate component, so repeated calls stack animations on the same
        // object.
        var result = script.gameObject.AddComponent<ValueAnimation>();
        if (time != null) {
            result.Time = time;
        }

        result.StartValue = startValue;
        result.StopValue = stopValue;
        result.Duration = duration;
        result.ValueCallback = valueCallback;
        result.FinalCallback = finalCallback;
        return result;
    }

    public static ValueAnimation AnimateTime(this TimeControlledBehaviour script, float startValue, float stopValue, float duration, Action<ValueAnimation> valueCallback, Action<ValueAnimation> finalCallback = null, TimeController time = null) {
        var result = script.gameObject.AddComponent<ValueAnimation>();
        result.Time = time ?? script.time;
        result.StartValue = startValue;
        result.StopValue = stopValue;
        result.Duration = duration;
        result.ValueCallback = valueCallback;
        result.FinalCallback = finalCallback;
        return result;
    }
}
