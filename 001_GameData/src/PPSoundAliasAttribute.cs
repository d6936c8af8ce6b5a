using UnityEngine;

/// <summary>
/// Marks a string field that holds a PPSoundManager sound alias.
/// </summary>
public class PPSoundAliasAttribute : PropertyAttribute {}
