/*
 * On Awake, gives the map this builder, the script and the nodes container.
 */
using UnityEngine;

public class WorldMapSceneBuilder : MonoBehaviour
{
	public WorldMap map;
	public WorldMapScript script;

	public Transform nodes;
	
	public float minRareTime;
	public float maxRareTime;
	public float rarePlaySpeed = 1.0f;
	
	void Awake()
	{
		map.builder = this;
		map.script = script;
		map.nodesContainer = nodes;
	}
}
