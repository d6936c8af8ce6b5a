/*
 * A node event that shows its text through the map and waits for it to finish. It then disables
 * itself unless stayEnabled, enables each non-null linked node and event, and finally waits for
 * the optional onComplete script.
 */
using UnityEngine;
using System.Collections;
using RalteNex;

public class MessageEvent : NodeEvent
{
	public string				text;
	[WorldMapEvent(typeof(MessageEvent))]
	public string				onComplete;
	public bool					stayEnabled;
	public Node[]				enableNodes;
	public NodeEvent[]			enableEvents;

	public override IEnumerator Fire()
	{
		yield return node.map.ShowMessage(text);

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

		if (!string.IsNullOrEmpty(onComplete))
			yield return SingletonBehaviour<WorldMap>.current.script.StartCoroutine(onComplete, this);
	}
}
