/*
 * In Awake, adds a Leadership-scaled bonus to the random-target damage, creating magical damage
 * with zero bounds if none is set; min 5, factor 0.5 and Leadership 7 give 5 + 3 = 8.
 */
using UnityEngine;

public class FireRainSpell : RandomTargetSpell
{
    public float minDamageFactor;
    public float maxDamageFactor;

    protected override void Awake()
    {
        base.Awake();

        if (damage == null)
        {
            damage = new ActionDamage
            {
                type = ActionDamageType.Magical
            };
        }

        var leadership = GameData.Save.Current.Player.GetAttributeValue(GameData.PlayerAttribute.Leadership);
        damage.minValue += Mathf.FloorToInt(minDamageFactor * leadership);
        damage.maxValue += Mathf.FloorToInt(maxDamageFactor * leadership);
    }
}
