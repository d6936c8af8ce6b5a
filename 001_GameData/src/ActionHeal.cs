/*
 * Heals the creature on the target tile by a fixed value in a set mode and, if a prototype is
 * given, plays a heal effect spawned on that tile.
 */
using UnityEngine;

public class ActionHeal : CreatureAction
{
    public GameObject healEffectPrototype;
    public int value;
    public CreatureStackHealing mode;

    public override bool CanRetaliate()
    {
        return false;
    }

    public override bool CanProvokeRetaliation()
    {
        return false;
    }

    /// <summary>
    /// Does nothing on an empty tile.
    /// </summary>
    public override void Apply()
    {
        CreatureStack creature = targetTile.creature;
        if (creature == null) return;

        creature.TakeHealing(owner, this, value, mode, animationSequence);

        if (healEffectPrototype != null)
        {
            Transform transform = targetTile.transform;
            Vector3 pos = transform.position;
            // Places the effect 5 units below the z that the field gives for the tile's y,
            // parented to the tile so it moves with it.
            pos.z = targetTile.field.GetZForY(pos.y) - 5.0f;
            GameObject healEffect = (GameObject)Instantiate(healEffectPrototype, pos, Quaternion.identity);
            healEffect.transform.parent = transform;
            animationSequence.Play(healEffect.GetComponent<AnimationBase>(), owner, targetTile);
        }
    }

    /// <summary>
    /// Needs no movement: the owner always acts from its own tile.
    /// </summary>
    public override int GetDistanceToAct(FieldTile tile, out FieldTile from)
    {
        from = owner != null ? owner.tile : null;
        return 0;
    }
}
