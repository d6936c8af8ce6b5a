/*
 * A node event that waits for its optional onFire script coroutine, then disables itself unless
 * stayEnabled and enables each non-null linked node and event.
 */
using UnityEngine;
using System.Collections;
using RalteNex;

public class CustomEvent : NodeEvent
{
	[WorldMapEvent(typeof(CustomEvent))]
	public string				onFire;
	public Node[]				enableNodes;
	public NodeEvent[]			enableEvents;
	public bool					stayEnabled;

	public override IEnumerator Fire()
	{
		if (!string.IsNullOrEmpty(onFire))
			yield return SingletonBehaviour<WorldMap>.current.script.StartCoroutine(onFire, this);

		if (!stayEnabled)
			isEnabled = false;
		if (enableNodes != null)
		{
			foreach (Node node in enableNodes)
			{
				if (node == null)
					continue;
				node.isEnabled = true;
			}
		}
		if (enableEvents != null)
		{
			foreach (NodeEvent evt in enableEvents)
			{
				if (evt == null)
					continue;
				evt.isEnabled = true;
			}
		}
	}
}
