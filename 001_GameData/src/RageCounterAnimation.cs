/*
 * Adds delta to the rage button's value, clamped between 0 and the player's rage. Value 3 with
 * delta -5 gives 0.
 */
using UnityEngine;

public class RageCounterAnimation : AnimationBase
{
	public string signalEvent;
	public int delta;
	
	public override void Play()
	{
		var bs = BattleScene.current;
		bs.rageButton.value = Mathf.Clamp(bs.rageButton.value + delta, 0, bs.userPlayer.rage);
	}
	
	public override string currentEvent { get { return signalEvent; } }
	public override bool isFinished { get { return true; } }
}
