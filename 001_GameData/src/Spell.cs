/*
 * Base for player-cast spells paid with rage. IsAvailable needs enough rage and no spell already
 * cast; Consume spends the rage and sets that flag. CheckTarget accepts free tiles, allies or
 * enemies according to targetType, with no range limit. Prefabs are loaded by name from Resources,
 * and Awake preloads listed sprite bundles and sounds that OnDestroy releases.
 */
using RalteNex;
using System.Collections.Generic;
using UnityEngine;

public abstract class Spell : AnimatedActionBase
{
    /// <summary>
    /// Localization keys are built from className, as Spells.&lt;className&gt;.Title and
    /// Spells.&lt;className&gt;.Description.
    /// </summary>
    public string title { get { return Localization.GetMessage("Spells." + className + ".Title"); } }
    public string description { get { return Localization.GetMessage("Spells." + className + ".Description"); } }

    public int rageCost;

    public ActionTargetType targetType;

    public PPSpriteBundle[] preloadSpriteBundles;
    public string[] preloadSounds;

    private List<PPSound> _preloadedSounds;

    public static Spell Find(string name)
    {
        if (string.IsNullOrEmpty(name))
            return null;

        // Loads a prefab from the Spells resource folder; the result is null when the name is
        // empty, no prefab exists, or it has no Spell component.
        var res = Resources.Load("Spells/" + name) as GameObject;

        if (res == null)
            return null;

        return res.GetComponent<Spell>();
    }

    public override ActionTargetType GetTargetType()
    {
        return targetType;
    }

    public override bool IsAvailable()
    {
        if (player.spellCasted || player.rage < rageCost)
            return false;

        return true;
    }

    public override ActionTargetCheckInfo CheckTarget(FieldTile target)
    {
        var targetCreature = target.creature;
        if (targetCreature == null)
        {
            if ((targetType & ActionTargetType.FreeTile) != 0 &&
                target.IsFreeFor(null))
                return ActionTargetCheckInfo.Action;

            return ActionTargetCheckInfo.None;
        }

        // Unlike CreatureAction, sides come from the casting player rather than an owner stack,
        // and AnyTile is not checked.
        if (player != null)
        {
            if (player == targetCreature.player &&
                (targetType & ActionTargetType.Ally) != 0)
                return ActionTargetCheckInfo.Action;

            if (player != targetCreature.player &&
                (targetType & ActionTargetType.Enemy) != 0)
                return ActionTargetCheckInfo.Action;
        }

        return ActionTargetCheckInfo.None;
    }

    public override int GetChargesLeft()
    {
        return -1;
    }

    public override float GetCooldown()
    {
        return 0;
    }

    public override bool Consume()
    {
        player.rage -= rageCost;
        player.spellCasted = true;
        // Notifies other components on the same GameObject, with no receiver required; returns
        // false, the value CreatureAction returns when consumeTurn is off.
        SendMessage("OnSpellConsume", SendMessageOptions.DontRequireReceiver);

        return false;
    }

    public override void NewTurn()
    {
    }

    public override float GetAverageDamage(CreatureStack enemy)
    {
        return 0;
    }

    public override int GetDistanceToAct(FieldTile tile, out FieldTile from)
    {
        from = owner != null ? owner.tile : null;

        return 0;
    }

    /// <summary>
    /// Returns <c>false</c> no opponents cannot retaliate
    /// </summary>
    public override bool CanRetaliate()
    {
        return false;
    }

    /// <summary>
    /// Returns <c>false</c> if not actions may start a retaliation
    /// </summary>
    public override bool CanProvokeRetaliation()
    {
        return false;
    }

    /// <summary>
    /// Subclasses that choose their own targets override this to return false.
    /// </summary>
    public virtual bool RequiresTargeting()
    {
        return true;
    }

    /// <summary>
    /// FireArrowSpell and FireRainSpell call this first from their overrides so the preloads still
    /// happen.
    /// </summary>
    protected virtual void Awake()
    {
        if (preloadSpriteBundles != null && preloadSpriteBundles.Length > 0)
        {
            for (var i = preloadSpriteBundles.Length - 1; i >= 0; i--)
            {
                if (preloadSpriteBundles[i] == null)
                    continue;

                preloadSpriteBundles[i].Preload();
            }
        }

        if (preloadSounds != null && preloadSounds.Length > 0)
        {
            // The handles returned by RequestSound are kept so that OnDestroy can release each
            // one.
            _preloadedSounds = new List<PPSound>(preloadSounds.Length);

            for (var i = preloadSounds.Length - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(preloadSounds[i]))
                    continue;

                _preloadedSounds.Add(GlobalSingletonBehaviour<PPSoundManager>.current.RequestSound(preloadSounds[i]));
            }
        }
    }

    protected virtual void OnDestroy()
    {
        if (_preloadedSounds != null)
        {
            for (var i = _preloadedSounds.Count - 1; i >= 0; i--)
            {
                GlobalSingletonBehaviour<PPSoundManager>.current.ReleaseSound(_preloadedSounds[i]);
            }

            _preloadedSounds.Clear();
        }
    }
}
