/*
 * Impassable placeable whose default Activate returns no enumerator to run.
 */
using UnityEngine;
using System.Collections;

public class Activatable : Placeable
{
	public override bool isPassable { get { return false; } }

	public virtual IEnumerator Activate(AnimationSequence animationSequence, CreatureStack activator)
	{
		return null;
	}
}
