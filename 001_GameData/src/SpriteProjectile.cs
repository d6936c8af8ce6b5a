/*
 * Shows a projectile through an optional sprite and a set of particle systems. Show and Hide
 * record the wanted visibility even before Start has run. Start then applies that state once the
 * sprite has been found.
 */
using UnityEngine;
using Game;

/// <summary>
/// Projectile presented by a sprite and particle systems that can be shown and hidden.
/// </summary>
public class SpriteProjectile : ProjectileBase
{
	public ParticleSystem[] particles;
	public ParticleReference[] particleReferences;
	[PPSpriteProperty] public string spriteAnimation;
	
	private PPSprite _sprite;
	private bool _visible;
	private bool _started;
	
	/// <summary>
	/// Reports true only when the projectile is hidden but some particles are still alive. This
	/// lets callers wait for trails to die out after Hide.
	/// </summary>
	public override bool isHiding
	{
		get
		{
			if (_visible)
			{
				return false;
			}
				
			if (particles != null)
			{
				for (int i = 0; i < particles.Length; i++)
				{
					if (particles[i] != null && particles[i].IsAlive())
					{
						return true;
					}
				}
			}
				
			if (particleReferences != null)
			{
				for (int i = 0; i < particleReferences.Length; i++)
				{
					if (particleReferences[i] != null && particleReferences[i].IsAlive())
					{
						return true;
					}
				}
			}
				
			return false;
		}
	}
	
	public override void Show()
	{
		_visible = true;
		
		// Before Start, only the flag is recorded. Start later calls Show or Hide to apply it.
		if (!_started)
		{
			return;
		}
			
		if (_sprite != null)
		{
			_sprite.opacity = 1.0f;
			
			if (!string.IsNullOrEmpty(spriteAnimation))
			{
				_sprite.Play(spriteAnimation);
			}
		}
		
		// Unlike isHiding, these loops do not skip null entries.
		if (particles != null)
		{
			foreach (ParticleSystem ps in particles)
			{
				ps.Play();
			}
		}
		
		if (particleReferences != null)
		{
			foreach (ParticleReference pr in particleReferences)
			{
				pr.Play();
			}
		}
	}
	
	public override void Hide()
	{
		_visible = false;
		
		if (!_started)
		{
			return;
		}
			
		if (particles != null)
		{
			foreach (ParticleSystem ps in particles)
			{
				ps.Stop();
			}
		}
		
		if (particleReferences != null)
		{
			foreach (ParticleReference pr in particleReferences)
			{
				pr.Stop();
			}
		}
		
		if (_sprite != null)
		{
			_sprite.opacity = 0.0f;
			
			if (!string.IsNullOrEmpty(spriteAnimation))
			{
				// Playing null is used to stop the sprite animation. This happens only when a
				// sprite animation name is set.
				_sprite.Play(null);
			}
		}
	}
	
	private void Start()
	{
		_started = true;
		
		_sprite = GetComponent<PPSprite>();
		
		if (_sprite != null && string.IsNullOrEmpty(spriteAnimation))
		{
			// With no animation configured, the sprite's start animation is reused, so Show can
			// restart it later.
			spriteAnimation = _sprite.startSprite;
		}
		
		if (_visible)
		{
			Show();
		}
		else
		{
			Hide();
		}
	}
}
