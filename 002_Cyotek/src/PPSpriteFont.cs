using UnityEngine;

/// <summary>
/// Describes a single character in a sprite font.
/// </summary>
[System.Serializable]
public class PPSpriteFontCharacter
{
	/// <summary>
	/// The character value.
	/// </summary>
	public char character;

	/// <summary>
	/// The index of the sprite corresponding to the character's appearance in the sprite atlas.
	/// </summary>
	public int spriteIndex;
}

/// <summary>
/// Describes the kerning (spacing) amount between two characters in a sprite font.
/// </summary>
[System.Serializable]
public class PPSpriteFontKerningPair
{
	/// <summary>
	/// The left-hand character.
	/// </summary>
	public char characterA;

	/// <summary>
	/// The right-hand character.
	/// </summary>
	public char characterB;

	/// <summary>
	/// The amount of white space to place between the left-hand and right-hand character.
	/// </summary>
	public float offset;
}

/// <summary>
/// Describes a sprite font. A sprite font is a collection of sprites where each character has
/// its own sprite index. 
/// </summary>
public class PPSpriteFont : ScriptableObject
{
	/// <summary>
	/// The sprite atlas holding all the characters in this sprite font.
	/// </summary>
	public PPSpriteAtlas atlas;

	/// <summary>
	/// Array of characters present in this font.
	/// </summary>
	public PPSpriteFontCharacter[] characters;

	/// <summary>
	/// Array of kerning pairs to determine the spacing between character pairs.
	/// </summary>
	public PPSpriteFontKerningPair[] kerningPairs;
}
