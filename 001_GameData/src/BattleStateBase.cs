using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// First implementation of a unified battle state base class...
/// </summary>
public class BattleStateBase
{
    public BattleScene scene;

    public virtual void NewCreature() { }
    public virtual void Enter() { }
    public virtual void Leave() { }
    public virtual IEnumerator Logic() { yield break; }
}
