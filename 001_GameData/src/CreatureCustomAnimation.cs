using System;
using RalteNex;

/// <summary>
/// Custom animations is an extra visual effects what Creature and CreatureStack can play inside its action (e.g. skill) realization.
/// </summary>
[Serializable]
public sealed class CreatureCustomAnimation
{
    public string name;
    public AnimationBase animation;
}
