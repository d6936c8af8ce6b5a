/// <summary>
/// Cookie that marks the target's attributes dirty when added or removed, so they get recomputed.
/// </summary>
public abstract class CumulativeCreatureStackEffectCookie : CreatureStackEffectCookie
{
	public override void OnAdded()
	{
		effect.target.SetAttributesDirty();
    }

    public override void OnRemoved()
	{
        effect.target.SetAttributesDirty();
	}
}
