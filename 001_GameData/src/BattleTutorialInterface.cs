using System;
using UnityEngine;

/// <summary>
/// BattleTutorialState is a combined a phase in battle cycle and state in tutorial logic. It processes given BattleScene phase,
/// and may tell to skip phase or pause battle's execution.
/// </summary>
public abstract class BattleTutorialState {
    /// <returns>
    /// true to skip battle phase
    /// </returns>
    /// <param name='done'>
    /// true if sequence is finished, false if battle should be paused
    /// </param>
    public abstract bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done);
}
