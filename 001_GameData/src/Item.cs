/*
 * An item definition, held as a component on a prefab under Resources "Items/". The GameObject
 * name is the key for the localized title and description. Find returns null for an empty name or
 * a missing prefab. GetEffects caches the attached CreatureStackEffectBuilder components on its
 * first call.
 */
using RalteNex;
using GameData;
using UnityEngine;
using System;

public class Item : MonoBehaviour
{
	public PPSpriteBundle	iconBundle;
	[PPSpriteProperty("@iconBundle")]
	public string			iconSprite;
	public int				cost;
	public PlayerItemSlot	slot;
	public ItemAttributeBonus[]
							attributeBonuses;
	public bool				isTopClass;

	/// <summary>
	/// Lazily filled cache, kept out of serialization.
	/// </summary>
	[NonSerialized]
	CreatureStackEffectBuilder[]	_effects;
	
	public string className { get { return name; } }

	/// <summary>
	/// A prefab named "Sword" reads the key "Items.Sword.Title".
	/// </summary>
	public string title { get { return Localization.GetMessage("Items." + className + ".Title"); } }
	
	public string description { get { return Localization.GetMessage("Items." + className + ".Description"); } }

	public static Item Find(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		var go = (GameObject)Resources.Load("Items/" + name);
		if (go == null)
		{
			return null;
		}
		return go.GetComponent<Item>();
	}
	
	public CreatureStackEffectBuilder[]	GetEffects()
	{
		if (_effects == null)
		{
			_effects = GetComponents<CreatureStackEffectBuilder>();
		}
		return _effects;
	}
}
