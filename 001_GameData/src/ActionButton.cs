/*
 * Drives one battle action button's look from its CreatureAction. Refresh reads the action's
 * owner, availability, lock state, charges and cooldown. It then sets the frame, icon, counter
 * panel, hourglass and cropped cooldown overlay, and may start a coroutine that animates a
 * cooldown step, the end of a cooldown or a particle accent. That coroutine is handed back through
 * the out parameter so the caller can wait on it. Refresh clears the action's shouldNotify flag,
 * so each notification animates once. fireSelect and fireUnselect gate the base button's
 * fireAction on the cached availability and selection.
 */
using UnityEngine;

public class ActionButton : PPSpriteButton
{
	public PPSprite       icon;
	public PPSprite       frame;
	public PPOpacityController innerContent;

	public PPSprite       panel;
	public PPTextMesh     counterText;
	public PPSprite       hourglass;
	public Transform      hourglassTransform;
	public PPCroppedSprite cooldown;
	public ParticleReference accent;

	[PPSpriteProperty("@frame")]
	public string frameSelectedSprite;

	[PPSpriteProperty("@frame")]
	public string frameLockedSprite;

	[PPSpriteProperty]
	public string disabledSprite;

	private bool _available;

	public CreatureAction action { get; set; }
	public bool           isSelected { get; set; }
	public bool 		  isDisabled { get; set; }

	public bool fireSelect
	{
		// _available is only recomputed by Refresh, so this reflects the state at the last
		// refresh.
		get { return fireAction && _available && !isSelected; }
	}

	public bool fireUnselect
	{
		get
		{ 
			return fireAction && isSelected;
		}
	}

	public void Refresh(out YieldInstruction yi)
	{
		yi = null;

		// With no action the slot shows an empty frame, no icon, counter or cooldown, and cannot
		// be pressed.
		if (action == null)
		{
			frame.Play(frame.startSprite);
			innerContent.opacity = 1f;

			panel.opacity = 0f;
			counterText.opacity = 0f;
			cooldown.opacity = 0f;
			hourglass.opacity = 0f;

			icon.ChangeBundle(null);

			_available = false;
			IsEnabled = false;
			DisabledState = disabledSprite;

			// Replays the visual when the button is already disabled, so it picks up the
			// DisabledState just assigned.
			if (state == PPButtonState.Disabled) visual.Play(DisabledState);

			return;
		}

		// The opponent's actions are still drawn, but they are never usable and their icon,
		// charges and cooldown stay hidden.
		bool isCurrentPlayer = action.player == SingletonBehaviour<BattleScene>.current.userPlayer;

		_available = isCurrentPlayer && action.IsAvailable () && !isDisabled;
		IsEnabled = _available;

		if (action.isLocked && isCurrentPlayer)
		{
			frame.Play(frameLockedSprite);
			innerContent.opacity = 0f;
		}
		else
		{
			frame.Play(isSelected && _available ? frameSelectedSprite : frame.startSprite);
			innerContent.opacity = 1f;

			string  spriteAlias = isCurrentPlayer ? action.iconSprite : null;
			// For the other player spriteAlias is null, so the fallback to the owner's creature
			// bundle still ends in a cleared icon.
			PPSpriteBundle bundle = isCurrentPlayer && action.iconSpriteBundle != null ? action.iconSpriteBundle : action.owner.creature.sprite.spriteBundle;

			if (!string.IsNullOrEmpty(spriteAlias) && bundle != null)
			{
				icon.ChangeBundle(bundle);
				icon.Play(spriteAlias);
			}
			else
			{
				icon.ChangeBundle(null);
			}
		}
			
		// -1 means "no counter". A count of 0 is always shown, while a positive count is shown
		// only when the action is usable.
		int charges = isCurrentPlayer ? action.GetChargesLeft () : -1;
			
		if (charges == 0 || (charges > 0 && _available))
		{
			counterText.opacity = 1f;
			counterText.text    = charges.ToString();
			panel        .opacity = 1f;
		}
		else
		{
			counterText.opacity = 0f;
			panel        .opacity = 0f;
		}

		// The cooldown is used as a fraction of the overlay height: with height 40 and cooldown
		// 0.25, crop.top = floor(40 * 0.75) = 30, leaving 10 px visible.
		float cooldownValue = isCurrentPlayer ? action.GetCooldown() : 0f;

		// When no charges are left, the cooldown overlay is not drawn even if a cooldown remains.
		if (charges != 0 && cooldownValue > 0f)
		{
			panel    .opacity = 1f;
			hourglass.opacity = 1f;
			cooldown .opacity = 1f;

			// A pending notification with a positive cooldownDelta animates from the previous fill
			// instead of snapping to the new one.
			if (isCurrentPlayer && action.shouldNotify && action.cooldownDelta > 0f) 
			{
				yi = StartCoroutine(CooldownContinueCoroutine(cooldownValue));
			}
			else 
			{
				cooldown.crop.top = Mathf.FloorToInt(cooldown.height * (1f - cooldownValue));
				cooldown.UpdateCrop();
			}
		}
		else if (isCurrentPlayer && action.shouldNotify && action.cooldownDelta > 0f)
		{
			// The cooldown has finished this step (or charges hit zero) with a delta still
			// pending, so the overlay animates out.
			yi = StartCoroutine(CooldownEndCoroutine(charges));
		}
		else 
		{
			hourglass.opacity = 0f;
			cooldown .opacity = 0f;

			// No cooldown to show: a notified action only gets the particle accent.
			if (isCurrentPlayer && action.shouldNotify)
			{
				yi = StartCoroutine(AccentCoroutine(charges));
			}
		}

		// Consumes the notification so the next Refresh does not replay the animation.
		action.shouldNotify = false;
		// The opponent's buttons use disabledSprite as their disabled look, while the user's keep
		// the visual's start sprite.
		DisabledState = isCurrentPlayer? visual.startSprite : disabledSprite;

		if (state == PPButtonState.Disabled) visual.Play(DisabledState);
	}

	/// <summary>
	/// Over 0.5 s the hourglass turns from -180° to upright and the crop moves from the old fill to
	/// the new one. With height 40, cooldown 0.25 and delta 0.25, the crop goes from 20 to 30, so
	/// the visible part shrinks from 20 px to 10 px.
	/// </summary>
	private System.Collections.IEnumerator CooldownContinueCoroutine(float cooldownValue)
	{
		float time = 0f;
		Quaternion startRotation = Quaternion.AngleAxis(-180f, Vector3.forward);
		Quaternion endRotation = Quaternion.identity;

		int startCrop = Mathf.FloorToInt(cooldown.height * (1f - cooldownValue - action.cooldownDelta));
		int endCrop = Mathf.FloorToInt(cooldown.height * (1f - cooldownValue));

		// The last frame's t can stay below 1, so the values are snapped to their end state after
		// the loop.
		while (time < 0.5f)
		{
			float t = time / 0.5f;

			hourglassTransform.rotation = Quaternion.Slerp(startRotation, endRotation, t);
			cooldown.crop.top = PPUtilities.LerpInt(startCrop, endCrop, t);
			cooldown.UpdateCrop();

			yield return null;
			time += Time.deltaTime;
		}

		hourglassTransform.rotation = endRotation;
		cooldown.crop.top = endCrop;
		cooldown.UpdateCrop();
    }

	/// <summary>
	/// Grows the crop from height * (1 - delta) to the full height so the overlay empties, and
	/// fades out the hourglass. When charges is -1 the panel fades out; otherwise the counter fades
	/// in.
	/// </summary>
	private System.Collections.IEnumerator CooldownEndCoroutine(int charges)
	{
		cooldown.opacity = 1f;
		int startCrop = Mathf.FloorToInt(cooldown.height * (1f - action.cooldownDelta));
		int endCrop   = Mathf.FloorToInt(cooldown.height);

		float time = 0f;
		while (time < 0.5f)
		{
			float t = time / 0.5f;

			hourglass.opacity       = Mathf.Lerp(1f, 0f, t);
			if (charges >= 0)
			{
				counterText.opacity = Mathf.Lerp(0f, 1f, t);
			}
			else
			{
				panel.opacity = Mathf.Lerp(1f, 0f, t);
			}

			cooldown.crop.top = PPUtilities.LerpInt(startCrop, endCrop, t);
			cooldown.UpdateCrop();

			yield return null;
			time += Time.deltaTime;
		}

		hourglass.opacity = 0f;
		if (charges >= 0)
		{
			counterText.opacity = 1f;
		}
		else
		{
			panel.opacity = 0f;
		}
		cooldown.opacity = 0f;

		// The accent plays only when charges remain, and the coroutine waits until the particle is
		// no longer alive.
		if (charges != 0)
		{
			accent.Play();
			while (accent.IsAlive())
				yield return null;
			accent.Stop();
		}
	}

	/// <summary>
	/// Plays the accent unless no charges are left, and finishes once the particle has stopped.
	/// </summary>
	private System.Collections.IEnumerator AccentCoroutine(int charges)
	{
		if (charges != 0)
		{
			accent.Play();
			while (accent.IsAlive())
				yield return null;
			accent.Stop();
		}
	}
}
