/*
 * A sheet holding many sprites by index (PPSpriteFont keeps its characters in one). Blank art has no
 * sheets, so nothing here is read yet.
 */
using UnityEngine;

public class PPSpriteAtlas : ScriptableObject
{
}
