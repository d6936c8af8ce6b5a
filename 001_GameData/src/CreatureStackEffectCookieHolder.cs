/*
 * Pooled battle-scene actor of type Effect that copies a creature stack's effective initiative,
 * random sort value and waiting flag, plus a caller-given extra order, into fields when
 * initialized from the Data built by Acquire. Those values are copies taken at that moment and do
 * not follow later changes to the stack.
 */
using RalteNex;
using UnityEngine;

public class CreatureStackEffectCookieHolder : PooledObject<CreatureStackEffectCookieHolder, CreatureStackEffectCookieHolder.Data>, IBattleSceneActor
{
	public struct Data
	{
		public CreatureStack stack;
		public int extraOrder;
	}

	public CreatureStackEffectCookie cookie;

	private int _initiative;
	private float _order;
	private int _extraOrder;
	private bool _isWaiting;
	
	public int initiative { get { return _initiative; } }

	public float order { get { return _order; } }

	public int extraOrder { get { return _extraOrder; } }

	public bool isWaiting { get { return _isWaiting; } }

	public BattleSceneActorType type { get { return BattleSceneActorType.Effect; } }

	/// <summary>
	/// The holder counts as expired until a cookie is assigned, and again once Cleanup clears it.
	/// </summary>
	public bool expired { get { return cookie == null; } }

	public static CreatureStackEffectCookieHolder Acquire(CreatureStack stack, int extraOrder)
	{
		return AcquireInternal(new Data() { stack = stack, extraOrder = extraOrder });
	}

	protected override void Cleanup()
	{
		cookie = null;
	}

	protected override void Initialize(Data data)
	{
		_initiative = data.stack.GetEffectiveAttributes().initiative;
		_order = data.stack.randomSort;
		_isWaiting = data.stack.isWaiting;
		_extraOrder = data.extraOrder;
	}
}
