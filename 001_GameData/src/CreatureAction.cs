/*
 * Shared rules for creature abilities. Charges limit the total number of uses, and an initial
 * cooldown runs before the regular cooldown that restarts after each use. CheckTarget filters
 * tiles by range, occupancy and owner. NewTurn counts the cooldown down and switches from the
 * initial to the regular phase once the count reaches zero.
 */
using UnityEngine;

/// <summary>
/// Base behavior for creature actions, such as abilities
/// </summary>
public abstract class CreatureAction : AnimatedActionBase
{
    /// <summary>
    /// The type of objects this skill can applies to.
    /// </summary>
    public ActionTargetType targetType;

    /// <summary>
    /// Max amount of total uses during scenario. -1 = infinite
    /// </summary>
    public int charges;

    /// <summary>
    /// Cooldown before first use.
    /// </summary>
    public int initialCooldown;

    /// <summary>
    /// Cooldown between uses.
    /// </summary>
    public int cooldown;
    /// <summary>
    /// Minimum distance from the owner's tile; like range, it is checked only when the action has
    /// an owner.
    /// </summary>
    public int rangeMin;

    /// <summary>
    /// Gets or sets turns left before next usage
    /// </summary>
    public int cooldownTurnsLeft { get; set; }

    /// <summary>
    /// Gets or sets total uses consumed during scenario
    /// </summary>
    public int chargesUsed { get; set; }

    /// <summary>
    /// Range that this creature may cast the spell.
    /// -1=infinite, 0=itself only, 1-9=radius
    /// </summary>
    public int range = -1;

    public bool consumeTurn = true;

    public float cooldownDelta { get; private set; }
    public bool shouldNotify { get; set; }

    /// <summary>
    /// True until NewTurn first sees cooldownTurnsLeft at 0; selects whether initialCooldown or
    /// cooldown drives availability and progress.
    /// </summary>
    private bool _initialCooldown = true;

    public override ActionTargetType GetTargetType()
    {
        return targetType;
    }

    public override bool Consume()
    {
        chargesUsed++;

        // GetChargesLeft is -1 for unlimited charges, so the cooldown restarts unless the last
        // charge was just spent.
        if (GetChargesLeft() != 0 && cooldown > 0)
            cooldownTurnsLeft = cooldown;

        return consumeTurn;
    }

    public override bool IsAvailable()
    {
        if (isLocked)
            return false;

        // Any charges value of zero or below counts as unlimited, here and in GetChargesLeft.
        if (charges > 0 && chargesUsed >= charges)
            return false;

        if ((_initialCooldown && initialCooldown > 0 || !_initialCooldown && cooldown > 0) &&
            cooldownTurnsLeft > 0)
            return false;

        return true;
    }

    public override void Initialize()
    {
        base.Initialize();
        cooldownTurnsLeft = initialCooldown;
        shouldNotify = false;
    }

    public override void NewTurn()
    {
        if (cooldownTurnsLeft > 0)
        {
            cooldownTurnsLeft--;
            shouldNotify = true;

            // cooldownDelta is the share of the cooldown that one turn removes; a cooldown of 4
            // gives 0.25.
            if (_initialCooldown && initialCooldown > 0)
                cooldownDelta = 1f / initialCooldown;
            else if (!_initialCooldown && cooldown > 0)
                cooldownDelta = 1f / cooldown;
            else
                cooldownDelta = 0;
        }

        // This also runs when no cooldown was pending, so an action with initialCooldown 0 enters
        // the regular phase on its first turn.
        if (cooldownTurnsLeft == 0)
            _initialCooldown = false;
    }

    public override ActionTargetCheckInfo CheckTarget(FieldTile target)
    {
        CreatureStack targetCreature = target.creature;
        Player ownerPlayer = null;

        if (this.owner != null)
        {
            ownerPlayer = this.owner.player;

            if (range >= 0 || rangeMin > 0)
            {
                var dist = SingletonBehaviour<BattleScene>.current
                    .GetDistance(
                        target.tileX,
                        target.tileY,
                        this.owner.tile.tileX,
                        this.owner.tile.tileY,
                        true);

                // rangeMin 2 with range 5 rejects distances 0, 1 and 6 or more; range -1 leaves
                // only the lower bound.
                if (dist < rangeMin || (range >= 0 && dist > range))
                    return ActionTargetCheckInfo.None;
            }
        }

        // AnyTile accepts the tile whether or not it is occupied.
        if ((targetType & ActionTargetType.AnyTile) != 0)
            return ActionTargetCheckInfo.Action;

        if (targetCreature == null)
        {
            if ((targetType & ActionTargetType.FreeTile) != 0 &&
                target.IsFreeFor(null))
                return ActionTargetCheckInfo.Action;

            // A free tile the action cannot target still gets a hint when the range is bounded and
            // has a minimum.
            if (rangeMin > 0 && range != -1 &&
                target.IsFreeFor(null))
                return ActionTargetCheckInfo.Hint;

            return ActionTargetCheckInfo.None;
        }

        // Occupied tiles need an owner; allies and enemies are told apart by comparing Player
        // references.
        if (ownerPlayer != null)
        {
            if (ownerPlayer == targetCreature.player &&
                (targetType & ActionTargetType.Ally) != 0)
                return ActionTargetCheckInfo.Action;

            if (ownerPlayer != targetCreature.player &&
                (targetType & ActionTargetType.Enemy) != 0)
                return ActionTargetCheckInfo.Action;
        }

        return ActionTargetCheckInfo.None;
    }

    public override int GetChargesLeft()
    {
        if (charges <= 0)
            return -1;

        return Mathf.Max(0, charges - chargesUsed);
    }

    public override float GetCooldown()
    {
        // Returns the fraction of the current phase's cooldown still left; 3 turns left of a
        // cooldown of 4 gives 0.75, and the result is 0 when that phase has no cooldown.
        return (_initialCooldown && initialCooldown == 0) ||
            (!_initialCooldown && cooldown == 0) ||
            cooldownTurnsLeft == 0
            ? 0 : Mathf.Clamp01((float)cooldownTurnsLeft / (_initialCooldown ? initialCooldown : cooldown));
    }

    public override float GetAverageDamage(CreatureStack enemy)
    {
        return 0;
    }
}
