/*
 * Holds a creature prefab's catalogue data: class name, icon, cost, leadership, level and boss
 * flag. It builds localized text keys from the class name. A static palette, loaded once from the
 * Creatures resources folder, lets Find look up metadata by class name.
 */
using RalteNex;
using UnityEngine;
using System;

public class CreatureMetadata : MonoBehaviour
{
    [NonSerialized] private static CreatureMetadata[] _palette;
	public string className;
    public PPSpriteBundle iconSpriteBundle;
    [PPSpriteProperty("@iconSpriteBundle")] public string iconSprite;
	public int leadership = 1;
	public int cost = 1;
	
	public int level = 1;
	public float coolness = 1.0f;
	public bool isBoss;
	
	private Creature _creature;
	
	/// <summary>
	/// The key is built as Creatures.&lt;className&gt;.Title. The description and special keys
	/// follow the same pattern.
	/// </summary>
	public string title
	{
		get
		{
			return Localization.GetMessage("Creatures." + className + ".Title");
		}
	}
	
	public string description
	{
		get
		{
			return Localization.GetMessage("Creatures." + className + ".Description");
		}
	}
	public string special
	{
		get
		{
			return Localization.GetMessage("Creatures." + className + ".Special");
		}
	}
	
	public Creature creature
	{
		get
		{
			return _creature != null ? _creature : (_creature = GetComponent<Creature>());
		}
	}
	
	public int maxCreatures
	{
		get
		{
			// This uses integer division of the player's leadership by this creature's leadership.
			// For example, 25 / 4 gives 6 creatures.
			return GameData.Save.Current.Player.GetAttributeValue(GameData.PlayerAttribute.Leadership) / leadership;
		}
	}

    public static CreatureMetadata Find(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        // The palette is loaded on the first call and kept for all later lookups. Prefabs that
        // lack the component are logged.
        if (_palette == null)
        {
            _palette = Array.ConvertAll(Resources.LoadAll("Creatures", typeof(GameObject)),
                x => ((GameObject) x).GetComponent<CreatureMetadata>());
            foreach (var creatureMetadata in _palette)
            {
                if (creatureMetadata == null)
                {
                    Debug.LogError("pallete has null");
                }
            }
        }
        // This is a linear search that returns the first prefab whose className matches exactly.
        for (var i = 0; i < _palette.Length; i++)
        {
            if (_palette[i].className == name)
            {
                return _palette[i];
            }
        }
        return null;
    }
}
