using System;
using System.Collections.Generic;
using RalteNex;
using UnityEngine;
using Object = System.Object;

public abstract class CreatureStackEffect
{
	public CreatureStack target;
	
	public abstract string id { get; }

    public bool activateBeforeTurn { get; set; }
    public abstract bool isActive { get; }

    public abstract CreatureStackEffectIndication GetIndication();

    public virtual void AddCookie(CreatureStackEffectCookie cookie) { }
    public virtual void RemoveCookie(CreatureStackEffectCookie cookie) { }
    public virtual void FillCookies(List<CreatureStackEffectCookie> cookieList) { }

	public virtual void Clean()
	{
	}
	
	public virtual void Affect(CreatureAttributes attributes)
	{
	}

    public virtual void Activate()
    {
        target.SetAttributesDirty();
    }

    public virtual void Deactivate()
    {
        target.SetAttributesDirty();
    }
	
	public virtual CreatureStackEffectVisual GetVisualization()
	{
		return null;
	}
}

/*
 * Tracks a timed or stacked effect on a creature stack through a list of cookies, one per
 * application. The effect counts as active while it holds at least one cookie. Adding the first
 * cookie calls Activate, and removing the last cookie or calling Clean calls Deactivate. The
 * two-parameter subclass keeps the builder that created the effect and takes its id and visual
 * from that builder.
 */
// ReSharper disable once CheckNamespace 
public abstract class CreatureStackEffect<T> : CreatureStackEffect where T : CreatureStackEffectCookie
{
    /// <summary>
    /// Each cookie is one application of the effect; the list starts with room for two.
    /// </summary>
    protected readonly List<T> cookies = new List<T>(2);

    protected CreatureStackEffect() {}

    public override bool isActive => cookies.Count > 0;

    public override void AddCookie(CreatureStackEffectCookie cookie)
    {
        if (cookie == null) throw new ArgumentNullException(nameof(cookie));

        // The back-reference is set before OnAdded runs, because cookie hooks reach the stack
        // through effect.target.
        cookie.effect = this;
        cookies.Add((T)cookie);

        // Activate runs only when the count goes from zero to one, and it runs before the cookie's
        // own OnAdded.
        if (cookies.Count == 1) Activate();

        cookie.OnAdded();
    }

    public override void RemoveCookie(CreatureStackEffectCookie cookie)
    {
        if (cookie == null) return;

        // Remove returns false for a cookie this effect does not hold, and then nothing else
        // happens.
        if (cookies.Remove((T)cookie))
        {
            cookie.OnRemoved();
            cookie.effect = null;
            // Clears the link in both directions so the holder no longer points at a detached
            // cookie.
            if (cookie.holder != null)
                cookie.holder.cookie = null;
            cookie.holder = null;

            if (cookies.Count == 0)
                Deactivate();
        }
    }

    public override void FillCookies(List<CreatureStackEffectCookie> cookieList)
    {
        for (var i = 0; i < cookies.Count; i++)
            cookieList.Add(cookies[i]);
    }

    /// <summary>
    /// Runs the same unlink steps as RemoveCookie for every cookie, empties the list, then calls
    /// Deactivate once.
    /// </summary>
    public override void Clean()
    {
        if (cookies.Count == 0) return;

        foreach (var cookie in cookies)
        {
            cookie.OnRemoved();
            cookie.effect = null;
            if (cookie.holder != null)
                cookie.holder.cookie = null;
            cookie.holder = null;
        }
        cookies.Clear();

        Deactivate();
    }

    /// <summary>
    /// Merges the cookies' indications: cookies marked None are skipped, one distinct value wins,
    /// and two different values give Both. For example, Positive, None, Negative gives Both.
    /// </summary>
    public override CreatureStackEffectIndication GetIndication()
    {
        var result = CreatureStackEffectIndication.None;

        // NOTE Not the nice way but prevents GC allocation.
        for (var i = cookies.Count - 1; i >= 0; i--)
        {
            var indication = cookies[i].indication;
            if (indication == CreatureStackEffectIndication.None) continue;
            if (result == CreatureStackEffectIndication.None)
                result = indication;
            else if (result != indication)
            {
                result = CreatureStackEffectIndication.Both;
                break;
            }
        }

        return result;
    }
}

public abstract class CreatureStackEffect<T1, T2> : CreatureStackEffect<T2> 
    where T1 : CreatureStackEffectBuilder
    where T2 : CreatureStackEffectCookie
{
    protected readonly T1 builder;

    public CreatureStackEffect(T1 builder)
    {
        this.builder = builder;
    }
    
    public override string id => builder.className;

    public override CreatureStackEffectVisual GetVisualization()
    {
        // With a null builder this returns no visual instead of throwing.
        return (builder != null) ? builder.visualization : null;
    }
}
