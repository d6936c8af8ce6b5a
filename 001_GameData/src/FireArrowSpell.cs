/*
 * Deals magical damage to the creature on the target tile and reports the result to
 * AchievmentHelper. The damage bounds are computed once in Awake from the player's Leadership
 * attribute.
 */
using UnityEngine;

public class FireArrowSpell : Spell
{
    public float minDamageFactor;
    public float maxDamageFactor;

    private ActionDamage _cachedDamage;

    protected override void Awake()
    {
        base.Awake();

        var leadership = GameData.Save.Current.Player.GetAttributeValue(GameData.PlayerAttribute.Leadership);

        // minDamageFactor 1.5 with Leadership 7 gives floor(10.5) = 10.
        _cachedDamage = new ActionDamage
        {
            type = ActionDamageType.Magical,
            minValue = Mathf.FloorToInt(minDamageFactor * leadership),
            maxValue = Mathf.FloorToInt(maxDamageFactor * leadership)
        };
    }

    public override void Apply()
    {
        var target = targetTile.creature;
        if (target == null)
            return;

        AchievmentHelper.FireArrowDamage(target.TakeActionDamage(null, this, _cachedDamage, 1, animationSequence));
    }
}
