/*
 * Plays an occasional rare animation on a world map sprite. After a random wait between the
 * builder's minimum and maximum rare time, it plays rareAnimation at the builder's speed; when the
 * sprite raises @finished, it returns to the start sprite and draws a new wait. The opacity
 * controller turns the component on and off, so Update counts down only while opacity is above
 * zero.
 */
using UnityEngine;

public class WorldMapUnitRare : MonoBehaviour, IPPOpacityControllable
{
	[PPSpriteProperty]
	public string rareAnimation;

	// Internal
	private PPSprite _sprite;
	
	private float _waitTime;
	private float _playSpeed = 1f;

	void Awake()
	{
		_sprite = GetComponent<PPSprite>();
		if(!_sprite)
		{
			// With no PPSprite the component disables itself, and Unity then skips its Start and
			// Update while it stays disabled.
			enabled = false;
		}
	}

	void Start()
	{
		_sprite.opacityController.Register(this);
		
		WorldMapSceneBuilder builder = WorldMap.current.builder;
		_waitTime = Random.Range(builder.minRareTime, builder.maxRareTime);
		_playSpeed = builder.rarePlaySpeed;
	}

	void Update()
	{
		if(_waitTime > 0f)
		{
			_waitTime -= Time.deltaTime;
			if(_waitTime <= 0f)
			{
				// Zero stops the countdown while the rare animation plays, until ResetRare draws a
				// new wait.
				_waitTime = 0f;
				_sprite.Play(rareAnimation);
				_sprite.Speed(_playSpeed);
				_sprite.Event("@finished", ResetRare);
			}
		}
	}

	void OnDestroy()
	{
		if(_sprite && _sprite.opacityController)
		{
			_sprite.opacityController.Unregister(this);
		}
	}
	
	void ResetRare(string name, PPSprite sprite)
	{
		_sprite.Play(_sprite.startSprite);
		WorldMapSceneBuilder builder = WorldMap.current.builder;
		_waitTime = Random.Range(builder.minRareTime, builder.maxRareTime);
	}

	#region IPPOpacityControllable implementation

	public void ControllerOpacityChanged(float value)
	{
		// Zero opacity pauses the countdown; any visible opacity resumes it.
		enabled = value > 0f;
	}

	#endregion
	
}
