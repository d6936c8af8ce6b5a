/*
 * Holds one stack of identical creatures on the battle grid and applies the battle's effects to
 * it: effective attributes, damage with criticals, healing, resurrection, death and melee
 * retaliation. Life is stored as count creatures where only the top one is wounded. Totals are
 * therefore (count - 1) * maxHitPoints + hitPoints, and every change is converted back into a
 * count and top hit points. Initialize must run once first; it binds the player and creature and
 * creates the indication the other methods update. Builders set the count and creature from a
 * level placement or from an equipped army slot.
 */
using System;
using System.Collections.Generic;
using RalteNex;
using UnityEngine;

#region CreatureStack
public class CreatureStack : FieldObject, IBattleSceneActor
{
    #region Constructor
    /// <summary>
    /// Stacks show their count rather than a boss marker unless told otherwise.
    /// </summary>
    public CreatureStack()
    {
        indicationType = CreatureStackIndicationType.Count;
    }
    #endregion
    #region IBattleSceneActor implementation
    int IBattleSceneActor.initiative
    {
        get
        {
            return GetEffectiveAttributes().initiative;
        }
    }

    float IBattleSceneActor.order
    {
        get
        {
            return randomSort;
        }
    }

    int IBattleSceneActor.extraOrder
    {
        get
        {
            return 0;
        }
    }

    BattleSceneActorType IBattleSceneActor.type
    {
        get
        {
            return BattleSceneActorType.Creature;
        }
    }

    bool IBattleSceneActor.expired
    {
        get
        {
            return isDead;
        }
    }
    #endregion
    #region Static Interface
    /// <summary>
    /// Uses the attacker's own count; with no attacker, a single creature is assumed.
    /// </summary>
    public static DamageData CalculateDamageData(CreatureStack defender, CreatureStack attacker, ActionBase action, ActionDamage damage, float factor)
    {
        return CalculateDamageData(defender, attacker, (attacker != null) ? attacker.count : 1, action, damage, factor);
    }

    /// <summary>
    /// Defense cuts damage by one percent per point, with a floor of a quarter: 30 gives c = 0.7,
    /// 80 gives 0.25 rather than 0.2, and negative defense counts as 0. Damage types other than
    /// physical and magical ignore defense. Per-creature min and max are scaled by attacker count,
    /// the attacker's damageFactor and factor; attackerCount is used only when attacker is null.
    /// For example, damage 2–4 from 10 attackers at c 0.7 with damageFactor 1 and factor 1 gives
    /// 14–28.
    /// </summary>
    public static DamageData CalculateDamageData(CreatureStack defender, CreatureStack attacker, int attackerCount, ActionBase action, ActionDamage damage, float factor)
    {
        float c = 1f;
        if (defender != null)
        {
            var da = defender.GetEffectiveAttributes();
            int d = 0;
            if (damage.type == ActionDamageType.Physical)
            {
                d = da.physicalDefense;
            }
            else if (damage.type == ActionDamageType.Magical)
            {
                d = da.magicalDefense;
            }
            if (d < 0)
            {
                d = 0;
            }
            c = Mathf.Max(0.25f, 1f - d / 100f);
        }
        float attackPower = 1f;
        int attackerCreatures;
        if (attacker != null)
        {
            attackerCreatures = attacker.count;
            attackPower = attacker.GetEffectiveAttributes().damageFactor;
        }
        else
        {
            attackerCreatures = attackerCount;
        }
        DamageData damageData = default(DamageData);
        damageData.minValue = damage.minValue * attackerCreatures * c * attackPower * factor;
        damageData.maxValue = damage.maxValue * attackerCreatures * c * attackPower * factor;
        return damageData;
    }

    public int CalculateDamageValue(CreatureStack attacker, ActionBase action, ActionDamage damage, float factor, out bool critical)
    {
        return CalculateDamageValue(attacker, (attacker != null) ? attacker.count : 1, action, damage, factor, out critical);
    }

    /// <summary>
    /// A criticalPercent of 100 or more always crits and 0 or less never does; otherwise it is the
    /// percent chance of a crit. A crit multiplies damage by 1.5. The value is a uniform pick
    /// between min and max, floored. From 14–28, a roll of 0.5 gives 21, or 31 on a crit (21 * 1.5
    /// = 31.5).
    /// </summary>
    public int CalculateDamageValue(CreatureStack attacker, int attackerCount, ActionBase action, ActionDamage damage, float factor, out bool critical)
    {
        float criticalFactor = 1f;
        critical = false;
        if (damage.criticalPercent > 0 && (damage.criticalPercent >= 100 || damage.criticalPercent > UnityEngine.Random.value * 100f))
        {
            critical = true;
            criticalFactor = Global.CriticalFactor;
        }
        DamageData damageData = CalculateDamageData(this, attacker, attackerCount, action, damage, factor);
        return Mathf.FloorToInt(Mathf.Lerp(damageData.minValue, damageData.maxValue, UnityEngine.Random.value) * criticalFactor);
    }
    #endregion Static Interface

    #region Interface

    #region Prototype


    /// <summary>
    /// Runs only once per stack. count must already hold its starting value, because it becomes
    /// startCount, the ceiling for resurrection. Hit points start full only when a Creature is
    /// found on the stack or among its children.
    /// </summary>
    public void Initialize(Player player)
    {
        if (initialized)
        {
            return;
        }
        initialized = true;

        startCount = count;
        this.player = player;

        if (creature == null)
        {
            creature = GetComponentInChildren<Creature>();
        }

        if (creature != null)
        {
            creature.Initialize(this);
            creature.LookDefault();
            creature.SetIdle();
            hitPoints = GetEffectiveAttributes().maxHitPoints;
        }

        // Indication behaviour
        GameObject indicationObj = (GameObject)Instantiate(SingletonBehaviour<BattleScene>.current.creatureStackIndicationPrototype);

        // The indication is created from the scene's prototype one z unit below the stack,
        // parented to it and set up for this side. specialsAIDelay gets a random 0, 1 or 2.
        Vector3 p = transform.position;
        p.z--;

        Transform t = indicationObj.transform;
        t.position = p;
        t.parent = transform;

        indication = indicationObj.GetComponent<CreatureStackIndication>();
        indication.SetRightSide(this.player.onRightSide);
        indication.SetCreatureInfo(this);
        indication.SetEffect(CreatureStackEffectIndication.None);
        indication.creatureCountOpacity.opacity = (indicationType == CreatureStackIndicationType.Count) ? 1f : 0f;
        indication.bossOpacity.opacity = (indicationType == CreatureStackIndicationType.Boss) ? 1f : 0f;
        indication.healthBar.opacity.opacity = (showHealthBar) ? 1f : 0f;
        specialsAIDelay = UnityEngine.Random.Range(0, 3);
    }

    /// <summary>
    /// Needed after effects change so the next GetEffectiveAttributes call rebuilds them.
    /// </summary>
    public void SetAttributesDirty()
    {
        _isDirty = true;
    }
    
    /// <summary>
    /// Returns one shared cached instance, which callers should not modify. When dirty, the cache
    /// is reassigned from creature.attributes and each effect's Affect runs in list order, so later
    /// effects see the earlier ones' changes.
    /// </summary>
    public CreatureAttributes GetEffectiveAttributes()
    {
        if (_attributes == null)
        {
            _attributes = new CreatureAttributes();
            _isDirty = true;
        }
        if (_isDirty)
        {
            _attributes.Assign(creature.attributes);
            if (effects != null && effects.Count > 0)
            {
                foreach (CreatureStackEffect effect in effects)
                {
                    effect.Affect(_attributes);
                }
            }
        }
        return _attributes;
    }

    /// <summary>
    /// Remaining points are effective speed minus the points spent, never negative, and 0 once the
    /// turn is finished. For example, speed 5 with 3 spent leaves 2.
    /// </summary>
    public int GetActionPoints()
    {
        if (hasFinishedTurn)
        {
            return 0;
        }
        return Mathf.Max(0, GetEffectiveAttributes().effectiveSpeed - actionPointsSpent);
    }

    /// <summary>
    /// Scans effects newest first. The first non-None indication is kept, and a second, different
    /// one turns the result into Both. The visual comes from the newest effect that has one.
    /// </summary>
    public void RefreshEffectIndication ()
    {
        CreatureStackEffectIndication combinedIndication = CreatureStackEffectIndication.None;
        CreatureStackEffectVisual visual = null;
        CreatureStackEffect visualEffect = null;
        if (effects != null)
        {
            for (int i = effects.Count - 1; i >= 0; --i)
            {
                CreatureStackEffectIndication effectIndication = effects[i].GetIndication();
                if (effectIndication == CreatureStackEffectIndication.None)
                {
                    continue;
                }
                if (combinedIndication == CreatureStackEffectIndication.None)
                {
                    combinedIndication = effectIndication;
                }
                else if (combinedIndication != effectIndication)
                {
                    combinedIndication = CreatureStackEffectIndication.Both;
                    break;
                }
            }

            for (int i = effects.Count - 1; i >= 0; --i)
            {
                visual = effects[i].GetVisualization();
                if (visual != null)
                {
                    visualEffect = effects[i];
                    break;
                }
            }
        }
        indication.SetEffect(combinedIndication);

        // A visualization is restarted only when the chosen effect changes; the previous one is
        // stopped with the cookie its start returned.
        if (_currentVisualEffect != visualEffect)
        {
            if (_currentVisual != null)
            {
                _currentVisual.StopVisualization(_currentVisualCookie, this);
            }
            _currentVisualEffect = visualEffect;
            _currentVisual = visual;
            _currentVisualCookie = (_currentVisual != null) ? _currentVisual.StartVisualization(this) : null;
        }
    }

    /// <summary>
    /// Threat is the default melee action's average damage with no target, or 0 when the creature
    /// has no such action.
    /// </summary>
    public float CalculateThreat()
    {
        ActionBase meleeAction = creature.GetDefaultAction();
        if (meleeAction == null)
        {
            return 0;
        }

        meleeAction.UpdateState();
        return meleeAction.GetAverageDamage(null);
    }

    #endregion

    /// <summary>
    /// Only dead stacks let others pass through their tile.
    /// </summary>
    public override bool isPassable
    {
        get
        {
            return isDead;
        }
    }

    /// <summary>
    /// Healing works on total life. value is multiplied by the healer's count and added to the
    /// current total. The total is capped at count full creatures for Heal or startCount for
    /// Resurrect, and the gain is spread back into count and top hit points. A cap below the
    /// current total leaves the stack unchanged.
    /// </summary>
    public void TakeHealing(CreatureStack healer, ActionBase action, int value, CreatureStackHealing mode, AnimationSequence animationSequence)
    {
        if (healer != null)
        {
            value *= healer.count;
        }

        CreatureAttributes attributes = GetEffectiveAttributes();
        int maximumHealth = attributes.maxHitPoints;

        // extraHitPoints is any hit points above the maximum. It is left out of the total and
        // added back on top afterwards.
        int extraHitPoints = Mathf.Max(0, hitPoints - maximumHealth);

        // For example, maxHitPoints 10, count 3 and hitPoints 4 give a total of 24. Heal 15 caps
        // at 30, so the gain is 6 and hitPoints becomes 10 with count still 3. Resurrect 16 with
        // startCount 5 reaches 40, giving count 4 and hitPoints 10.
        int currentTotalLife = Mathf.Max(0, count - 1) * maximumHealth + (hitPoints - extraHitPoints);
        int wantedTotalLife = currentTotalLife + value;

        if (mode == CreatureStackHealing.HitPointsOnly)
        {
            wantedTotalLife = Mathf.Min(wantedTotalLife, count * maximumHealth);
        }
        else if (mode == CreatureStackHealing.Resurrect)
        {
            wantedTotalLife = Mathf.Min(wantedTotalLife, startCount * maximumHealth);
        }

        value = wantedTotalLife - currentTotalLife;
        if (value < 0)
        {
            return;
        }

        int prevHitPoints = hitPoints;
        hitPoints = wantedTotalLife - (wantedTotalLife - 1) / maximumHealth * maximumHealth + extraHitPoints;

        int prevCount = count;
        // Rounds up: a total of 40 gives 39 / 10 + 1 = 4 creatures. A count change shows the
        // stack-healing display; otherwise only the hit-point change is shown.
        count = (wantedTotalLife - 1) / maximumHealth + 1;
        if (count != prevCount)
        {
            SingletonBehaviour<BattleScene>.current.ShowHealingStack(this, prevCount, count, value, animationSequence);
        }
        else
        {
            SingletonBehaviour<BattleScene>.current.ShowHealing(this, prevHitPoints, value, animationSequence);
        }

        indication.SetCreatureInfo(this);
    }
    
    /// <summary>
    /// Uses the attacker's count, or one creature when there is no attacker.
    /// </summary>
    public int TakeActionDamage(CreatureStack attacker, ActionBase action, ActionDamage damage, float factor, AnimationSequence animationSequence)
    {
        return TakeActionDamage(attacker, (attacker != null) ? attacker.count : 1, action, damage, factor, animationSequence);
    }

    public int TakeActionDamage(CreatureStack attacker, int attackerCount, ActionBase action, ActionDamage damage, float factor, AnimationSequence animationSequence)
    {
        // Dead stacks and None-typed damage take nothing and return 0.
        if (isDead || damage.type == ActionDamageType.None)
        {
            return 0;
        }
        // Only hits from a stack count toward consequentDamagesTaken. It restarts at 1 when more
        // than one round has passed since the last such hit, and grows otherwise. For example,
        // hits in rounds 3, 4 and 4 give 1, 2, 3, and a following hit in round 7 resets it to 1.
        if (attacker != null)
        {
            int currentRound = SingletonBehaviour<BattleScene>.current.currentRound;
            if (_lastRoundDamaged + 1 < currentRound)
            {
                // Skipped a round
                consequentDamagesTaken = 1;
                _lastRoundDamaged = currentRound;
            }
            else
            {
                // Did not skip a round
                ++consequentDamagesTaken;
                _lastRoundDamaged = currentRound;
            }
        }
        CreatureAttributes attributes = GetEffectiveAttributes();
        // remainingLife is the total life. Damage is clamped to 1..remainingLife, so every hit
        // deals at least 1 and no more than the stack holds; this clamped value is what the
        // method returns.
        int remainingLife = (count - 1) * attributes.maxHitPoints + hitPoints; // Current remaining damage
        bool critical;
        int damageValue = CalculateDamageValue(attacker, attackerCount, action, damage, factor, out critical);
        damageValue = Mathf.Clamp(damageValue, 1, remainingLife);
        remainingLife -= damageValue; // Should now be also the correct value after damage
        SingletonBehaviour<BattleScene>.current.ShowDamageNumber(this, damageValue, critical);
        SingletonBehaviour<BattleScene>.current.GenerateRage(action, this, animationSequence);
        // Survivors are rounded up from the remaining life, and the top hit points are the
        // remainder. With max 10, count 3 and hitPoints 4 (total 24), a 9-point hit leaves 15, so
        // count becomes 2 and hitPoints 5. A count change plays the damage-and-death display
        // instead of plain damage.
        if (remainingLife > 0)
        {
            int c = Mathf.Min(((remainingLife - 1) / attributes.maxHitPoints) + 1, count);

            int h = remainingLife - ((c - 1) * attributes.maxHitPoints);

            if (c != count)
            {
                SingletonBehaviour<BattleScene>.current.ShowDamageAndDead(this, hitPoints, h, count, c, critical, animationSequence);
            }
            else
            {
                SingletonBehaviour<BattleScene>.current.ShowDamage(this, hitPoints, h, critical, animationSequence);
            }
            
            count = c;
            hitPoints = h;

            indication.SetCreatureInfo(this);

            // The damaged animation is monitored only when a sequence is given.
            IAnimation anim = creature.SetDamaged();
            if (animationSequence != null)
            {
                animationSequence.Monitor(anim);
            }
        }
        else
        {
            // No life left kills the stack; the killer player is taken from the action.
            count = 0;
            hitPoints = 0;

            Die(animationSequence, (attacker != null) ? attacker : null, (action != null) ? action.player : null);
        }
        return damageValue;
    }
    
    /// <summary>
    /// Marks the stack dead, removes it from its player's alive army and hides all indicators. The
    /// stack then moves from the tile's occupant slot to the tile's dead list. Death scripts run
    /// after the death animation finishes when there is one and a sequence to watch it, otherwise
    /// at once.
    /// </summary>
    public void Die(AnimationSequence animationSequence, CreatureStack killer, Player killerPlayer)
    {
        isDead = true;

        player.aliveArmy.Remove(this);
        SingletonBehaviour<BattleScene>.current.SetCreatureDead(this);

        indication.creatureCountOpacity.opacity = 0;
        indication.bossOpacity.opacity = 0;
        indication.healthBar.opacity.opacity = 0;

        IAnimation anim = creature.SetDead();
        if (anim != null && animationSequence != null)
        {
            animationSequence.Monitor(anim);
            animationSequence.Finished(anim,
                delegate(AnimationSequence aSeq, IAnimation a)
                {
                    creature.RunDeathScripts(animationSequence, killer, killerPlayer);
                });
        }
        else
        {
            creature.RunDeathScripts(animationSequence, killer, killerPlayer);
        }
        tile.AddDeadCreature(this);
        tile.creature = null;
    }

    public void StartNewTurn ()
    {
        // Clearing _retaliated allows one retaliation again.
        _retaliated = 0;
        creature.StartNewTurn();
    }

    public void StartTurn ()
    {
    }

    /// <summary>
    /// Returns the default melee action when this stack may hit back. The target must be a living
    /// enemy, and this stack must be alive and not yet have retaliated. With checkProximity, the
    /// tile index difference must also equal one of the first six Utilities.Directions entries. The
    /// action's state is refreshed before CanRetaliate is asked. Nothing is counted here.
    /// </summary>
    public ActionBase CheckRetaliate(CreatureStack retaliationTarget, bool checkProximity)
    {
        if (retaliationTarget == null || retaliationTarget.player == player || retaliationTarget.isDead || isDead || _retaliated > 0)
        {
            return null;
        }
        if (checkProximity)
        {
            IntVector2 difference = tile.index - retaliationTarget.tile.index;
            bool inRange = false;
            for (int i = 0; i < Utilities.DirectionCount; ++i)
            {
                if (difference == Utilities.Directions[i])
                {
                    inRange = true;
                    break;
                }
            }
            if (!inRange)
            {
                return null;
            }
        }

        ActionBase meleeAction = creature.GetDefaultAction();
        if (meleeAction == null)
        {
            return null;
        }

        meleeAction.UpdateState();

        if (!meleeAction.CanRetaliate())
        {
            return null;
        }

        return meleeAction;
    }

    public ActionBase Retaliate(CreatureStack retaliationTarget)
    {
		// A stack whose effective custom attributes set skipTurn never retaliates.
		if (GetEffectiveAttributes().custom.Bool("skipTurn", false))
		{
			return null;
		}

        // The action must also be available and able to target the attacker's tile. Only then is
        // the retaliation counted, so at most one succeeds until StartNewTurn.
        ActionBase action = CheckRetaliate(retaliationTarget, true);
        if (action == null || !action.IsAvailable() || !action.CanTarget(retaliationTarget.tile))
        {
            return null;
        }

        _retaliated += 1;

        return action;
    }
    
    #endregion
    #region Helpers

    /// <summary>
    /// Restores the indicator that matches indicationType, plus the health bar if enabled, and
    /// hides the order label. Dead stacks stay hidden.
    /// </summary>
    public void ShowIndication ()
    {
        if (isDead)
        {
            return;
        }
        switch (indicationType)
        {
            case CreatureStackIndicationType.Count:
                indication.creatureCountOpacity.opacity = 1f;
                break;
            case CreatureStackIndicationType.Boss:
                indication.bossOpacity.opacity = 1f;
                break;
        }
        if (showHealthBar)
        {
            indication.healthBar.opacity.opacity = 1f;
        }
        indication.order.opacity = 0f;
    }
    
    public void HideIndication ()
    {
        indication.creatureCountOpacity.opacity = 0f;
        indication.bossOpacity.opacity = 0f;
        indication.healthBar.opacity.opacity = 0f;
        indication.order.opacity = 0f;
    }
    
    /// <summary>
    /// Forces the health bar and order label on even when showHealthBar is off; HideBar turns them
    /// back off.
    /// </summary>
    public void ShowBar ()
    {
        if (isDead)
        {
            return;
        }
        indication.healthBar.opacity.opacity = 1f;
        indication.order.opacity = 1f;
    }
    
    public void HideBar ()
    {
        indication.order.opacity = 0f;
        // The bar stays visible for a living stack with showHealthBar, matching ShowIndication.
        if (!isDead && showHealthBar)
        {
            return;
        }
        indication.healthBar.opacity.opacity = 0f;
    }

    public void SetOrder (string value)
    {
        if (isDead)
        {
            return;
        }
        indication.order.text = value;
    }

    public void SetHelpEnabled (bool enabled)
    {
        if (isDead)
        {
            return;
        }

        if (enabled)
        {
            BattleScene scene = SingletonBehaviour<BattleScene>.current;

            Transform t = indication.helpVisual.transform;
            // Scales the help visual by the world-to-UI orthographic size ratio, or 1 when the
            // sizes match. For example, world 640 and UI 320 give a scale of 2.
            float s = (Mathf.Approximately(scene.uiCamera.orthographicSize, scene.worldCamera.orthographicSize)) ? 1f : scene.worldCamera.orthographicSize / scene.uiCamera.orthographicSize;
            t.localScale = new Vector3(s, s, 1f);
        }

        indication.helpVisual.opacity = (enabled) ? 1f : 0f;
        indication.helpButton.IsEnabled = enabled;
    }

    public bool CheckHelpClicked()
    {
        return indication.helpButton.fireAction;
    }

    #endregion
    #region Properties

    /// <summary>
    /// Count recorded at Initialize; Resurrect cannot raise count above it.
    /// </summary>
    public int startCount { get; private set; }
    
    /// <summary>
    /// Creatures alive in the stack; all but the top one are at full health.
    /// </summary>
    public int count;
    /// <summary>
    /// Hit points of the top creature only.
    /// </summary>
    public int hitPoints { get; set; }
    public bool isSummoned { get; set; }
    public float randomSort { get; set; }
    
    public Player player { get; set; }
    public Creature creature { get; set; }
    
    public CreatureStackIndicationType indicationType { get; set; }
    public bool showHealthBar { get; set; }
    public bool hasFinishedTurn { get; set; }
    public bool isWaiting { get; set; }
    public bool isDead { get; set; }
    public int actionPointsSpent { get; set; }
    public int speedPointsSpent { get; set; }

    public CreatureStackIndication indication { get; set; }
    public List<CreatureStackEffect> effects { get; set; }

    public Dictionary<string, object> scriptData
    {
        get
        {
            return _scriptData ?? (_scriptData = new Dictionary<string, object>());
        }
    }

    /// <summary>
    /// Hits from stacks taken in consecutive rounds; see TakeActionDamage.
    /// </summary>
    public int consequentDamagesTaken
    {
        get;
        private set;
    }

    public int specialsAIDelay
    {
        get;
        private set;
    }

    public int power
    {
        get
        {
            return count * creature.metadata.leadership;
        }
    }

    /// <summary>
    /// Total life across the stack: for example, count 3, max 10 and hitPoints 4 give 24.
    /// </summary>
    public float totalHitPoints
    {
        get
        {
            return (count - 1) * GetEffectiveAttributes().maxHitPoints + hitPoints;
        }
    }

    #endregion
    #region Members

    private bool initialized;

    /// <summary>
    /// Retaliations made since the last StartNewTurn; any nonzero value blocks further ones.
    /// </summary>
    private int _retaliated;

    private bool _isDirty = false;
    private CreatureAttributes _attributes = null;
    private Dictionary<string, object> _scriptData = null;

    private CreatureStackEffect _currentVisualEffect = null;
    /// <summary>
    /// Token returned by StartVisualization and handed back to StopVisualization.
    /// </summary>
    private object _currentVisualCookie = null;
    private CreatureStackEffectVisual _currentVisual = null;

    /// <summary>
    /// Round of the last hit from a stack, 0 before any.
    /// </summary>
    private int _lastRoundDamaged = 0;

    #endregion
}
#endregion

#region CreatureStackBuilder
/// <summary>
/// Builds a stack from a creature already placed in the level. It is valid when the same object has
/// a Creature; it copies the inspector count into the stack, removes itself and returns that
/// Creature.
/// </summary>
public class CreatureStackBuilder : CreatureStackBuilderBase
{
    public int count;

    public override bool Configure()
    {
        return GetComponent<Creature>() != null;
    }

    public override Creature ConfigureStack(CreatureStack stack)
    {
        stack.count = count;
        // Unity defers Destroy to the end of the frame, so the lookup that follows still finds the
        // Creature.
        Destroy(this);
        return GetComponent<Creature>();
    }

    private void OnDrawGizmos()
    {
        // Shows the count in the scene view.
        TextGizmo.Draw(transform.position, count.ToString());
    }
}
#endregion
#region CreatureStackBuilderBase
/// <summary>
/// Configure decides whether the placement yields a stack, and only then ConfigureStack sets the
/// count and returns the Creature.
/// </summary>
public abstract class CreatureStackBuilderBase : MonoBehaviour
{
    public abstract bool Configure();
    public abstract Creature ConfigureStack(CreatureStack stack);
}
#endregion

#region CreatureStackIndication
public class CreatureStackIndication : MonoBehaviour
{
    public PPTextMesh creatureCountText;
    public PPOpacityController creatureCountOpacity;
    public PPOpacityController bossOpacity;

    public PPSprite background;
    public PPSprite effect;
    public CreatureHealthBar healthBar;
    public PPTextLabel order;
    public PPOpacityController helpVisual;
    public PPButtonBase helpButton;

    private bool initialized = false;
    
    private CreatureStackEffectIndication _effectIndication = CreatureStackEffectIndication.None;

    public void SetCreatureInfo(CreatureStack stack)
    {
        creatureCountText.textMesh.text = stack.count.ToString();
        // The bar shows the top creature's share of maxHitPoints.
        healthBar.value = stack.hitPoints / (float)stack.GetEffectiveAttributes().maxHitPoints;
    }
    
    /// <summary>
    /// Moves the background's horizontal offset to the left for right-side players and to the right
    /// otherwise, keeping its distance, and picks the red or blue sprite.
    /// </summary>
    public void SetRightSide(bool rightSide)
    {
        Transform t = background.transform;
        Vector3 tp = t.position;
        Vector3 sp = transform.position;
        float dx = Mathf.Abs(tp.x - sp.x);
        if (rightSide)
        {
            tp.x = sp.x - dx;
        }
        else
        {
            tp.x = sp.x + dx;
        }
        t.position = tp;
        background.Play(rightSide ? "fight_units_red" : "fight_units_blue");
    }
    
    public void SetEffect(CreatureStackEffectIndication indication)
    {
        // The arrow is replayed only when the indication changes; None or any other value plays an
        // empty animation name.
        if (_effectIndication == indication)
        {
            return;
        }

        _effectIndication = indication;
        switch (indication)
        {
            case CreatureStackEffectIndication.Positive:
                effect.Play("arrow_green");
                break;
            case CreatureStackEffectIndication.Negative:
                effect.Play("arrow_red");
                break;
            case CreatureStackEffectIndication.Both:
                effect.Play("arrow_double");
                break;
            default:
                effect.Play(string.Empty);
                break;
        }
    }
}
#endregion

#region CreatureStackPlayerSlot
public class CreatureStackPlayerSlot : CreatureStackBuilderBase
{
    public int slotNumber;
    private CreatureMetadata _creatureData;
    private int _creatureCount;
    /// <summary>
    /// Reads the equipped army from the current save. A missing player, a slot outside 0–4, or an
    /// army that is empty or has no creature destroys the placeholder and yields no stack. The
    /// count is capped at maxCreatures; for example, 120 equipped with a cap of 99 gives 99.
    /// </summary>
    public override bool Configure()
    {
        GameData.Player player = GameData.Save.Current.Player;
        if (player == null)
        {
            Destroy(gameObject);
            return false;
        }
        if (slotNumber < 0 || slotNumber >= GameData.Player.SlotCount)
        {
            Destroy(gameObject);
            return false;
        }
        GameData.PlayerArmy playerArmy = player.GetEquippedArmy(slotNumber);
        if (playerArmy == null || playerArmy.Creature == null || playerArmy.Count <= 0)
        {
            Destroy(gameObject);
            return false;
        }
        _creatureData = playerArmy.Creature;
        _creatureCount = Mathf.Min(playerArmy.Creature.maxCreatures, playerArmy.Count);
        return true;
    }

    public override Creature ConfigureStack(CreatureStack stack)
    {
        // Instantiates the creature's prefab, names it by className and strips any builder it
        // carries. It then destroys the placeholder and hands over the capped count.
        GameObject source = _creatureData.gameObject;
        GameObject cre = (GameObject)Instantiate(source);
        cre.name = _creatureData.className;
        CreatureStackBuilderBase builderToDelete = cre.GetComponent<CreatureStackBuilderBase>();
        if (builderToDelete != null)
        {
            Destroy(builderToDelete);
        }
        Destroy(gameObject);
        stack.count = _creatureCount;
        return cre.GetComponent<Creature>();
    }
    private void OnDrawGizmos()
    {
        // Draws a red 50-unit cube at the slot in the editor.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = Color.red;
        Gizmos.DrawCube(Vector3.zero, 50f * Vector3.one);
    }
}
#endregion
