/*
 * Component holding a single public flag named background.
 */
using UnityEngine;

public class WorldMapOverlay : MonoBehaviour
{
	public bool background;
}
