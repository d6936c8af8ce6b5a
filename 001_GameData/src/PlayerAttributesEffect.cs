/// <summary>
/// Always-active effect that adds the current save's player Endurance to physical defense and
/// Knowledge to magical defense, and adds Attack as a percentage of damageFactor (Attack 5 adds
/// 0.05).
/// </summary>
public class PlayerAttributesEffect : CreatureStackEffect
{
    public override string id { get { return null; } }
    public override bool isActive { get { return true; } }

    public override CreatureStackEffectIndication GetIndication()
    {
        return CreatureStackEffectIndication.None;
    }

    public override void Affect(CreatureAttributes attributes)
    {
        var player = GameData.Save.Current.Player;
        attributes.physicalDefense += player.GetAttributeValue(GameData.PlayerAttribute.Endurance);
        attributes.magicalDefense += player.GetAttributeValue(GameData.PlayerAttribute.Knowledge);
        attributes.damageFactor += player.GetAttributeValue(GameData.PlayerAttribute.Attack) * 0.01f;
    }
}
