/*
 * Base for one application of an effect: it holds its indication, its owning effect and holder,
 * and a count that starts at one. By default IsOver reports true, and OnNewTurn returns no
 * coroutine.
 */
using System.Collections;

public abstract class CreatureStackEffectCookie
{
    public CreatureStackEffectIndication indication;
    public CreatureStackEffect effect;
    public CreatureStackEffectCookieHolder holder;
    public int roundProcessed;
    
    public abstract string id { get; }

    public int count = 1;
    
    public virtual bool IsOver() { return true; }
    public virtual void OnAdded() {}
    public virtual void OnRemoved() {}
    public virtual IEnumerator OnNewTurn(AnimationSequence animationSequence) { return null; }
}
