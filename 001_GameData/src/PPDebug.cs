/*
 * Debug labels the AI pins on scene objects: AppendLabel adds text at a transform in a colour,
 * ClearLabels removes them all. Nothing draws them here, so both do nothing.
 */
using UnityEngine;

public static class PPDebug
{
	public static void ClearLabels()
	{
	}

	public static void AppendLabel(string text, Transform target, Color color)
	{
	}
}
