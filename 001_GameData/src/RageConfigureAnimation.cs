/*
 * Moves the burst transform onto the battle scene's rage button, then reports finished immediately
 * with signalEvent.
 */
using UnityEngine;

public class RageConfigureAnimation : AnimationBase
{
	public Transform burst;
	public string signalEvent;

	public override string currentEvent { get { return signalEvent; } }
	public override bool isFinished { get { return true; } }
	
	public override void Play()
	{
		var bs = BattleScene.current;
		
		burst.position = bs.rageButton.transform.position;
	}
}
