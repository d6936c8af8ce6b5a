/* "Permanent enchantments". For lack of better word */


public abstract class CreatureFeature : CreatureStackEffectBuilder
{
}
