/*
 * Debug labels the AI pins on scene objects: AppendLabel adds text at a transform in a colour,
 * ClearLabels removes them all. Nothing draws them here; they are kept in labels.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PPDebug
{
	public struct Label
	{
		public string text;
		public Transform target;
		public Color color;
	}

	public static readonly List<Label> labels = new List<Label>();

	public static void ClearLabels()
	{
		labels.Clear();
	}

	public static void AppendLabel(string text, Transform target, Color color)
	{
		labels.Add(new Label { text = text, target = target, color = color });
	}
}
