using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class holding logic of one tutorial sequence. See subclasses for examples.
/// </summary>
public abstract class BattleTutorialLogic : MonoBehaviour {
    public string className;
    public BattleScene scene { get; set; }
    
    public abstract IEnumerator<BattleTutorialState> Logic();
}
