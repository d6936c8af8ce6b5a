/*
 * Base component for battle animations whose defaults do nothing and report finished with no
 * event. GetAnimation decides whether a given component can play in place or must be cloned first.
 */
using UnityEngine;

public abstract class AnimationBase : MonoBehaviour, IAnimation
{
    public static AnimationBase GetAnimation(AnimationBase component)
    {
        // Overload for callers that do not need to know whether a copy was made.
        return GetAnimation(component, out _);
    }

    public static AnimationBase GetAnimation(AnimationBase component, out bool instantiated)
    {
        if (component == null)
        {
            instantiated = false;
            return null;
        }

        var go = component.gameObject;
        // An object inactive in the hierarchy, such as a prefab reference, is instantiated and
        // activated. The instantiated flag tells the caller it now owns that copy.
        if (!go.activeInHierarchy)
        {
            var res = (AnimationBase)Instantiate(component);

            if (!res.gameObject.activeSelf)
                res.gameObject.SetActive(true);

            instantiated = true;
            return res;
        }

        instantiated = false;
        return component;
    }

    protected CreatureStack owner;
    protected FieldTile target;

    public virtual bool isFinished { get { return true; } }
    public virtual string currentEvent { get { return null; } }

    public virtual void SetAnimationSequence(AnimationSequence animationSequence)
    {
    }

    public virtual void SetOwner(CreatureStack stack)
    {
        owner = stack;
    }

    public virtual void SetTarget(FieldTile tile)
    {
        target = tile;
    }

    public virtual void ReleaseAnimationSequence(AnimationSequence animationSequence)
    {
    }

    public virtual void Play()
    {
    }

    public virtual void Stop()
    {
    }
}
