/*
 * Controls the hero marker on the world map. Setting its position copies x and y and takes z from
 * the map's value for that y. It tracks the current and previous node and flags which node holds
 * the hero. It also faces the sprite left or right and switches between walk and idle animations.
 */
using UnityEngine;

public class WorldMapHero : MonoBehaviour
{
	[PPSpriteProperty]
	public string idleAnimation;
	[PPSpriteProperty]
	public string walkAnimation;
	public WorldMapView map;
	public float speed;
	private PPSprite _sprite;
	private Transform _transform;
	private Vector3 _position;
	
	public Node node {get; private set;}
	public Node prevNode {get; private set;}
	
	public Vector2 position
	{
		get
		{
			return _position;
		}
		
		set
		{
			_position.x = value.x;
			_position.y = value.y;
			_position.z = this.map.GetZForY(value.y);
			_transform.position = _position;
		}
	}
	
	void Awake()
	{
		_sprite = GetComponent<PPSprite>();
		_transform = transform;
		_position = _transform.position;
		_position.z = map.GetZForY(_position.y);
		_transform.position = _position;
	}
	
	public void SetNode(Node current, Node prev, bool setHero)
	{
		if (node != null)
			node.SetHasHero(false);
		
		node = current;
		// With no previous node given, prevNode falls back to the current node.
		prevNode = prev != null ? prev : current;
		
		// The old node is always cleared, but the new one is flagged only when setHero is true.
		if (setHero && node != null)
			node.SetHasHero(true);
	}
	
	public void SetDirection(Vector2 direction)
	{
		// A negative x mirrors the sprite horizontally; zero counts as facing right.
		_sprite.scale = direction.x >= 0 ? Vector2.one : new Vector2(-1, 1);
	}
	
	public void SetWalking(float animationSpeed)
	{
		_sprite.Play(walkAnimation);
		// Speed is only called when the rate differs from 1.
		if (animationSpeed != 1.0f)
			_sprite.Speed(animationSpeed);
	}
	
	public void SetIdle()
	{
		_sprite.Play(idleAnimation);
	}
}
