/*
 * Presents one creature on the field: its sprite animations, sounds, visibility, facing and
 * actions. Awake caches components, builds the custom animation map and requests sounds, and
 * OnDestroy releases those sounds. Initialize binds the creature to its stack once. It configures
 * the scripts, then the actions, then calls each script's OnInitialize. Every animation request
 * goes through the private SetAction, which replaces the current animation and stores a completion
 * callback. Update polls the current animation, runs that callback when it finishes, counts down
 * the rare idle animation and times the movement step sounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalteNex;
using UnityEngine;

/// <summary>
/// Main script component for creature presentation.
/// </summary>
public class Creature : MonoBehaviour
{
	public bool isShooter;
	public CreatureAttributes attributes;
	public CreatureAction defaultAction;
	public CreatureAction[] specialActions;
	public PPSprite sprite;
	public PPOpacityController opacityController;
	[CreatureAnimation] public string idleAnimation;
	[CreatureAnimation] public string moveAnimation;
	public string moveStartEvent;
	public float moveFps;
	[PPSoundAlias] public string moveStepSound;
	public float moveStepPhase;
	public float moveStepPeriod;
	[CreatureAnimation] public string damagedAnimation;
	[PPSoundAlias] public string damagedSound;
	[CreatureAnimation] public string deathAnimation;
	[PPSoundAlias] public string deathSound;
	[CreatureAnimation] public string rareAnimation;
	public float rareInterval;
	public float rareDelta;
	public bool fixedOrientation;
	public bool hideWaitAndDefend;
	public CreatureCustomAnimation[] customAnimations;
	public PPSpriteBundle[] preloadSpriteBundles;
	public string[] preloadSounds;

    private bool _initialized;
    private string _currentIdleAnimation;
	/// <summary>
	/// True while the idle loop plays. SetIdle returns early while it is set, so callers that want
	/// the idle animation replayed clear it first.
	/// </summary>
	private bool _isIdle;
	private IPPOpaque _opaque;
    /// <summary>
    /// Seconds left before the rare idle animation plays. Zero means none is scheduled.
    /// </summary>
    private float _waitForRareTime;
    private bool _lookLeft;
    private Transform _transform;
    private CreatureScript[] _scripts;
    private IAnimation _currentAnimation;
    private bool _isMovingSound;
    private float _movingTimeElapsed;
    private float _movingPeriod;
    private PPSound _movingSound;
    private PPSound _damagedSound;
    private PPSound _deathSound;
    private Action _currentAnimationFinished;
    private Dictionary<string, AnimationBase> _customAnimations;
    private CreatureMetadata _metadata;
    private List<PPSound> _preloadedSounds;
	
	/// <summary>
	/// Visual height of the creature, used to place effects above it.
	/// </summary>
	public float visualHeight = 100.0f;
	/// <summary>
	/// Move speed.
	/// </summary>
	public float moveSpeed = Global.DefaultCreatureMoveSpeed;

	private bool _visible = true;
	/// <summary>
	/// Starts true, so the first change to isVisible also calls StopCoroutine. If no fade is
	/// running, that call does nothing.
	/// </summary>
	private bool _animatingInvisible = true;
	/// <summary>
	/// The opacity restored when the creature becomes visible again. ConfigureDeadVisual lowers it,
	/// so a dead creature that is shown again stays dimmed.
	/// </summary>
	private float _visibleOpacity = 1.0f;
	
	public CreatureMetadata metadata
	{
		get
		{
			return _metadata != null ? _metadata : (_metadata = GetComponent<CreatureMetadata>());
		}
	}
	
	public CreatureStack stack
	{
		get;
		set;
	}
	
	public bool isLookingLeft
	{
		get
		{
			return _lookLeft;
		}
	}
	
	public bool isVisible
	{
		get
		{
			return _visible;
		}
		set
		{
			if (_visible == value)
			{
				return;
			}
			_visible = value;
			
			// A fade started by MakeInvisible must be stopped here, or it would keep lowering the
			// opacity just set. The coroutine is started and stopped by name, which is what lets
			// StopCoroutine find it.
			if (_animatingInvisible)
			{
				_animatingInvisible = false;
				StopCoroutine("AnimateInvisible");
			}
			
			_opaque.opacity = value ? _visibleOpacity : 0.0f;
		}
	}
	
	public void MakeInvisible(bool animate)
	{
		if (!_visible)
		{
			// Already invisible: an animated request, or a request with no fade running, has
			// nothing to do. Only a non-animated request during a fade goes on, cutting the fade
			// short and setting opacity straight to 0.
			if (animate || !_animatingInvisible)
			{
				return;
			}
			_animatingInvisible = false;
			StopCoroutine("AnimateInvisible");
		}
		
		_visible = false;
		
		if (animate)
		{
			StartCoroutine("AnimateInvisible");
		}
		else
		{
			_opaque.opacity = 0.0f;
		}
	}
	
	public IEnumerable<ActionBase> EnumerateAvailableActions()
	{
		if (defaultAction != null)
		{
            defaultAction.UpdateState();
			if (defaultAction.IsAvailable())
			{
                yield return defaultAction;
			}
		}
		
		// specialActions is walked without a null check on the array itself. Only its null entries
		// are skipped.
		foreach (CreatureAction action in specialActions)
		{
            if (action == null)
            {
                continue;
            }
			action.UpdateState();
			if (action.IsAvailable())
			{
				yield return action;
			}
		}
	}
	
	public IAnimation SetMoving()
	{
		// The move animation has no completion callback, so it does not fall back to idle on its
		// own when it finishes.
		IAnimation animation = SetAction(moveAnimation, null, moveFps);
		
		if (_movingSound != null && moveStepPeriod > 0.0f)
		{
			_isMovingSound = true;
			// The step timing scales inversely with moveSpeed. With moveStepPeriod 0.5 and
			// moveSpeed 200, a step sound plays every 0.25 s. A phase of 0.1 starts the elapsed
			// time at 0.3, which is already past one period, so the first step sounds on the next
			// Update.
			_movingPeriod = moveStepPeriod * 100.0f / moveSpeed;
			_movingTimeElapsed = _movingPeriod + moveStepPhase * 100.0f / moveSpeed;
		}
		
		return animation;
	}
	
	public void SetIdle()
	{
		if (_isIdle)
		{
			return;
		}
		
		_isIdle = true;
		
		// The running animation is stopped as well as released, and its callback is dropped, so a
		// finished action cannot call back into idle.
		if (_currentAnimation != null)
		{
			_currentAnimation.Stop();
			_currentAnimation.Release();
			_currentAnimation = null;
			_currentAnimationFinished = null;
			_isMovingSound = false;
		}
		
	    _waitForRareTime = 0.0f;
        
        sprite.Play(_currentIdleAnimation ?? idleAnimation);

		if (!string.IsNullOrEmpty(rareAnimation))
		{
			float interval = rareInterval;
			float delta = rareDelta;
			if (interval <= 0.0f)
			{
				interval = 5.0f;
			}
			// The wait is spread evenly within ±delta of the interval. For example, an interval of
			// 5 with delta 0.2 gives between 4 and 6 seconds. A non-positive interval becomes 5.
			_waitForRareTime = interval * (1.0f + delta * (2.0f * UnityEngine.Random.value - 1.0f));
		}
	}
	
	public IAnimation SetAction(string actionName)
	{
		return SetAction(actionName, SetIdle, 0.0f);
	}
	
	public IAnimation SetDamaged()
	{
		GlobalSingletonBehaviour<PPSoundManager>.current.PlaySound(_damagedSound);
		return SetAction(damagedAnimation);
	}
	
	public IAnimation SetDead()
	{
		GlobalSingletonBehaviour<PPSoundManager>.current.PlaySound(_deathSound);
		// When the death animation finishes, ConfigureDeadVisual runs instead of SetIdle, so the
		// creature does not return to its idle loop.
		return SetAction(deathAnimation, ConfigureDeadVisual, 0.0f);
	}
	
	public void SetIdleAnimation(string animation)
	{
		bool changed = _currentIdleAnimation != animation;
		
		_currentIdleAnimation = animation;
		
		if (_isIdle && changed)
		{
			// Clearing _isIdle forces SetIdle to play the new idle animation right away rather
			// than return early.
			_isIdle = false;
			SetIdle();
		}
	}

	public ActionBase GetDefaultAction()
	{
		return defaultAction;
	}
	
	public void Look(bool left)
	{
		if (fixedOrientation)
		{
			// A creature with fixed orientation ignores the request and always faces according to
			// its player's side.
			left = stack.player.onRightSide;
		}
		
		if (_lookLeft == left)
		{
			return;
		}
		
		_lookLeft = left;
		
		Vector2 scale = sprite.scale;
		
		// Facing is shown by negating the sprite's x scale. This works only while _lookLeft
		// matches the sprite's actual flip, so the scale should not be flipped from anywhere else.
		scale.x = -scale.x;
		
		sprite.scale = scale;
	}
	
	public void LookDefault()
	{
		Look(stack.player.onRightSide);
	}
	
	public void Initialize(CreatureStack stack)
	{
		if (_initialized)
		{
			return;
		}
		
		_initialized = true;
		this.stack = stack;
		
		_scripts = GetComponents<CreatureScript>();
		
		foreach (CreatureScript script in _scripts)
		{
			script.Configure(stack);
		}
		
		if (defaultAction != null)
		{
			defaultAction.SetOwner(stack);
			defaultAction.Initialize();
		}
		
		if (specialActions != null)
		{
			for (int i = 0; i < specialActions.Length; ++i)
			{
				CreatureAction specialAction = specialActions[i];
				// The default action may also appear in specialActions. It is skipped there so
				// that it is not given an owner and initialized twice.
				if (specialAction != null && specialAction != defaultAction)
				{
					specialAction.SetOwner(stack);
					specialAction.Initialize();
				}
			}
		}
		
		// Scripts get OnInitialize only after all actions have an owner and are initialized, so a
		// script can rely on them.
		foreach (CreatureScript script in _scripts)
		{
			script.OnInitialize();
		}
	}

	public void SetZ(float value)
	{
		Vector3 p = _transform.position;
		p.z = value;
		_transform.position = p;
	}
	
	public void StartNewTurn()
	{
		if (defaultAction != null)
		{
			defaultAction.NewTurn();
		}

		if (specialActions != null)
		{
			foreach (CreatureAction action in specialActions)
			{
                if (action == null)
                {
                    continue;
                }
				action.NewTurn();
			}
		}
		
		foreach (CreatureScript script in _scripts)
		{
			script.OnNewTurn();
		}
	}
	
	public void RunDeathScripts(AnimationSequence animationSequence, CreatureStack killer, Player killerPlayer)
	{
		foreach (CreatureScript script in _scripts)
		{
			var enumerator = script.OnDeath(killer, killerPlayer);
			if (enumerator != null)
			{
				// With a sequence, the enumerator is wrapped so the sequence can monitor it. The
				// coroutine then runs the wrapper rather than the bare enumerator.
				if (animationSequence != null)
				{
					var animation = EnumeratorAnimation.Acquire(enumerator);
					animationSequence.Monitor(animation);
					animation.Release();
					enumerator = animation;
				}
				
				StartCoroutine(enumerator);
			}
		}
	}
	
	private IEnumerator AnimateInvisible()
	{
		_animatingInvisible = true;
		
		while (_opaque.opacity > 0.0f)
		{
			yield return null;
			// Opacity drops by 1 per second of frame time, so a fade from 1.0 takes about a
			// second.
			_opaque.opacity -= Time.deltaTime;
		}
		
		_animatingInvisible = false;
	}
	
	private IAnimation SetAction(string actionName, Action finished, float customFps)
    {
        _isIdle = false;

        if (_currentAnimation != null)
        {
            _currentAnimation.Release();
            _currentAnimation = null;
            _currentAnimationFinished = null;
            _isMovingSound = false;
        }
        
        _waitForRareTime = 0.0f;

        AnimationBase customAnimation;
        // A custom animation registered under the action name takes priority over a sprite clip
        // with the same name. It plays with the stack as owner and the stack's tile as target.
        if (_customAnimations != null && _customAnimations.TryGetValue(actionName, out customAnimation))
        {
            var animation = AnimationBase.GetAnimation(customAnimation);
            animation.SetOwner(stack);
            animation.SetTarget(stack.tile);
            _currentAnimation = animation;
        }
        else
        {
            sprite.Play(actionName);
            
            if (customFps > 0.0f)
            {
                sprite.Fps(customFps);
            }
            
            // customFps is applied only when it is above 0. Otherwise the sprite keeps the clip's
            // own frame rate.
            _currentAnimation = SpriteAnimation.Acquire(sprite).AutoRelease();
        }
        if (_currentAnimation != null)
        {
            // Retain here is matched by the Release in SetIdle, in the next SetAction or in Update
            // when the animation finishes.
            _currentAnimation.Retain();
            _currentAnimation.Play();
            _currentAnimationFinished = finished;
        }
        return _currentAnimation;
    }
	
	private void ConfigureDeadVisual()
	{
		// Opacity is capped at 0.5 and not raised, so a creature already fainter than that keeps
		// its lower value.
		float remaining = Mathf.Min(0.5f, _opaque.opacity);
		_opaque.opacity = remaining;
		_visibleOpacity = remaining;
		var p = base.transform.position;
		// The corpse is moved to the fixed depth 140.
		p.z = 140.0f;
		base.transform.position = p;
	}
	
	private void Awake()
	{
        _transform = transform;
        
        if (sprite != null && sprite.spriteBundle != null)
        {
            sprite.spriteBundle.Preload();
        }

        // Opacity changes go to the separate controller when one is assigned, and otherwise to the
        // sprite itself.
        _opaque = opacityController != null ? (IPPOpaque)opacityController : sprite;
        
		if (customAnimations != null && customAnimations.Length > 0)
		{
			foreach (var customAnimation in customAnimations)
			{
				// Entries without a name or an animation are skipped, and the dictionary is
				// created only once a valid entry exists. If two entries share a name, the later
				// one wins.
				if (string.IsNullOrEmpty(customAnimation.name) || customAnimation.animation == null)
				{
					continue;
				}
				
				if (_customAnimations == null)
				{
					_customAnimations = new Dictionary<string, AnimationBase>(customAnimations.Length);
				}
				
				_customAnimations[customAnimation.name] = customAnimation.animation;
			}
		}
        
        // Each sound requested here is released in OnDestroy. That includes the preloaded sounds,
        // which are kept only so they stay loaded.
        _movingSound = GlobalSingletonBehaviour<PPSoundManager>.current.RequestSound(moveStepSound);
        _damagedSound = GlobalSingletonBehaviour<PPSoundManager>.current.RequestSound(damagedSound);
        _deathSound = GlobalSingletonBehaviour<PPSoundManager>.current.RequestSound(deathSound);
        
        if (preloadSpriteBundles != null && preloadSpriteBundles.Length > 0)
        {
            for (int i = preloadSpriteBundles.Length - 1; i >= 0; --i)
            {
                if (preloadSpriteBundles[i] == null)
                {
                    continue;
                }
                
                preloadSpriteBundles[i].Preload();
            }
        }
        
        if (preloadSounds != null && preloadSounds.Length > 0)
        {
            _preloadedSounds = new List<PPSound>(preloadSounds.Length);
            for (int i = preloadSounds.Length - 1; i >= 0; --i)
            {
                if (string.IsNullOrEmpty(preloadSounds[i]))
                {
                    continue;
                }
                _preloadedSounds.Add(GlobalSingletonBehaviour<PPSoundManager>.current.RequestSound(preloadSounds[i]));
            }
        }
	}
    
	private void Update()
	{
		if (_waitForRareTime > 0.0f)
		{
			// The rare-animation countdown uses the sprite's own time step, while the step-sound
			// timer below uses Time.deltaTime.
			_waitForRareTime -= sprite.time.dt;
			
			if (_waitForRareTime <= 0.0f)
			{
				_waitForRareTime = 0.0f;
				
				sprite.Play(rareAnimation);
				
				// When the rare clip ends, _isIdle is cleared so that SetIdle replays the idle
				// loop and schedules the next rare animation.
				sprite.Event("@finished", (n, s) =>
				{
					_isIdle = false;
					SetIdle();
				});
			}
		}
		
		if (_currentAnimation != null)
		{
			if (_currentAnimation.isFinished)
			{
				_currentAnimation.Release();
				_currentAnimation = null;
				_isMovingSound = false;
				
				// The animation fields are cleared before the callback runs. This lets the
				// callback, such as SetIdle, start new animation state without it being wiped
				// afterwards.
				Action finished = _currentAnimationFinished;
				_currentAnimationFinished = null;
				if (finished != null)
				{
					finished();
				}
			}
			else if (_isMovingSound)
			{
				_movingTimeElapsed += Time.deltaTime;
				
				if (_movingTimeElapsed >= _movingPeriod)
				{
					GlobalSingletonBehaviour<PPSoundManager>.current.PlaySound(_movingSound);
					// Only one step sound plays per frame, however many periods have passed. The
					// loop then drops the elapsed time below one period.
					while (_movingTimeElapsed >= _movingPeriod)
					{
						_movingTimeElapsed -= _movingPeriod;
					}
				}
			}
		}
	}
    
    private void OnDestroy()
    {
        if (_movingSound != null)
        {
            GlobalSingletonBehaviour<PPSoundManager>.current.ReleaseSound(_movingSound);
            _movingSound = null;
        }
        
        if (_damagedSound != null)
        {
            GlobalSingletonBehaviour<PPSoundManager>.current.ReleaseSound(_damagedSound);
            _damagedSound = null;
        }
        
        if (_deathSound != null)
        {
            GlobalSingletonBehaviour<PPSoundManager>.current.ReleaseSound(_deathSound);
            _deathSound = null;
        }
        
        if (_preloadedSounds != null)
        {
            for (int i = _preloadedSounds.Count - 1; i >= 0; --i)
            {
                GlobalSingletonBehaviour<PPSoundManager>.current.ReleaseSound(_preloadedSounds[i]);
            }
            
            _preloadedSounds.Clear();
        }
    }

    private void OnDrawGizmos()
    {
        Vector3 p = transform.position;
        // Draws a 20-unit horizontal marker at visualHeight above the creature's position in the
        // editor.
        Gizmos.DrawLine(p + new Vector3(-10.0f, visualHeight, 0.0f), p + new Vector3(+10.0f, visualHeight, 0.0f));
    }
}
