/*
 * Spawns an active copy of flyOutPrototype and hands it to the target tile; it is finished once
 * the copy is destroyed, which Unity's null check reports.
 */
using UnityEngine;

public class FlyOutAnimation : AnimationBase
{
	public GameObject flyOutPrototype;
	
	private GameObject _flyOut;
	
	public override bool isFinished {
		get {
			return _flyOut == null;
		}
	}
	
	public override void Play()
	{
		_flyOut = (GameObject)Instantiate(flyOutPrototype);
		if (!flyOutPrototype.activeSelf)
		{
			_flyOut.SetActive(true);
		}
		target.AddFlyOut(_flyOut.GetComponent<FlyOut>());
	}
}
