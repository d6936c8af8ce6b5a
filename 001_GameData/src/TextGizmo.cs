/*
 * Editor-only gizmo text. Text gizmos exist only in the editor's scene view, so outside it Draw
 * shows nothing.
 */
using UnityEngine;

public static class TextGizmo
{
	public static void Draw(Vector3 position, string text)
	{
	}
}
