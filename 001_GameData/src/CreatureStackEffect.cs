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
