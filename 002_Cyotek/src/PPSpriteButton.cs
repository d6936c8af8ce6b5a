/*
 * Touch button that shows Normal, Pressed, Hover or Disabled through sprite names on a PPSprite,
 * each defaulting to the start sprite plus a suffix. Each Update syncs the look with IsEnabled,
 * follows one retained touch, fires when that touch ends inside the area, and otherwise tracks the
 * layer's hover pointer. ChangeState alone switches sprites and, with SendStateMessages, notifies
 * components on the same GameObject.
 */
using UnityEngine;

[RequireComponent(typeof(PPSprite))]
public class PPSpriteButton : PPButtonBase, IPPOpacityControllable
{
	[PPSpriteProperty]
	public string NormalState;
	
	[PPSpriteProperty]
	public string PressedState;
	
	[PPSpriteProperty]
	public string HoverState;

    [PPSpriteProperty]
    public string DisabledState;

    public bool SendStateMessages;

    public PPOpacityController OpacityController;

    PPTouchInfo currentTouch;
    bool inside;
    protected PPSprite visual;

    bool isHover;
    bool _supportsHover;
    bool _supportsDisable;
    bool _isEnabled;

    private PPButtonState _state;
    public PPButtonState state { get { return _state; } }

    bool _parentEnabled = true;

    /// <summary>
    /// Runs after Awake has fetched visual, which the defaults and HasSprite checks need.
    /// </summary>
    public void Start ()
    {
        if (OpacityController != null)
            OpacityController.Register(this);

        // Example: start sprite play gives play_tap, play_hover and play_disabled for any names
        // left empty.
        if (string.IsNullOrEmpty(NormalState))
        {
            NormalState = visual.startSprite;
        }
        if (string.IsNullOrEmpty(PressedState))
        {
            PressedState = NormalState + "_tap";
        }
        if (string.IsNullOrEmpty(HoverState))
        {
            HoverState = NormalState + "_hover";
        }

        if (string.IsNullOrEmpty(DisabledState))
        {
            DisabledState = NormalState + "_disabled";
        }

        // Hover and Disabled sprites are optional; ChangeState falls back when they are missing.
        _supportsHover = visual.HasSprite(HoverState);
        _supportsDisable = visual.HasSprite(DisabledState);

        // _isEnabled holds the flag last shown, so Update can spot changes made to IsEnabled from
        // outside.
        _isEnabled = IsEnabled;
        ChangeState(_isEnabled ? PPButtonState.Normal : PPButtonState.Disabled);
    }
	
	protected override void Awake()
	{
		base.Awake();
		
		visual = GetComponent<PPSprite>();
	}

    void IPPOpacityControllable.ControllerOpacityChanged(float value)
    {
        _parentEnabled = value > 0f;
    }

	public void Update()
    {
        fireAction = false;

        var canReceiveInput = IsEnabled && _parentEnabled && ShouldReceiveInput;

        // A held touch is dropped without a tap as soon as input is blocked.
        if (!canReceiveInput && currentTouch != null)
        {
            currentTouch.Release();
            currentTouch = null;
            ChangeState(PPButtonState.Normal);
        }

        // Picks up IsEnabled changes made elsewhere, for example by a Tap handler in an earlier
        // frame.
        if (IsEnabled != _isEnabled)
        {
            _isEnabled = IsEnabled;
            ChangeState(IsEnabled ? PPButtonState.Normal :  PPButtonState.Disabled);
        }

        if (!IsEnabled)
            return;

        bool wasTap = false;

        if (canReceiveInput && TriggerOnCancel && TouchLayer.Canceled)
        {
            wasTap = true;
        }
        
        var touchUpdate = false;
        if (currentTouch != null)
        {
            switch (currentTouch.State)
            {
            case PPTouchState.Canceled:
                currentTouch.Release();
                currentTouch = null;
                ChangeState(PPButtonState.Normal);
                break;
            // A tap counts only if the touch ends inside; the finally block releases the touch and
            // shows Normal even if the hit test throws.
            case PPTouchState.Ended:
                try
                {
                    var inside = CheckPosition(currentTouch.Position);
                    if (inside)
                    {
                        wasTap = true;
                    }
                }
                finally
                {
                    currentTouch.Release();
                    currentTouch = null;

                    ChangeState(PPButtonState.Normal);
                }
                break;
            // Dragging off shows Normal while the touch stays held; coming back shows Pressed, and
            // only the end position decides the tap.
            case PPTouchState.Moved:
                {
                    var isInside = CheckPosition(currentTouch.Position);
                    ChangeState(isInside ? PPButtonState.Pressed : PPButtonState.Normal);
                }
                touchUpdate = true;
                break;
            // Other states keep the look; touchUpdate marks that a touch owns the visual, which
            // turns hover tracking off.
            default:
                touchUpdate = true;
                break;
            }
        }
        
        if (currentTouch == null && canReceiveInput)
        {
            var touches = TouchLayer.Touches;
            for (int i = touches.Count - 1; i >= 0; i--)
            {
                var touch = touches[i];

                if (touch.State != PPTouchState.Began)
                    continue;
                
                var isInside = CheckPosition(touch.Position);
                if (isInside)
                {
                    // There is no exclusive retain here; scanning from the end, the first touch
                    // that began inside wins.
                    currentTouch = touch.Retain();
                    ChangeState(PPButtonState.Pressed);
                    touchUpdate = true;
                    break;
                }
            }
        }

        if (touchUpdate)
            isHover = false;

        if (wasTap)
        {
            fireAction = true;
            DoTap();

            // A Tap handler may disable the button; showing Disabled now and syncing _isEnabled
            // means the next Update sees no change, and hover is skipped this frame.
            if (!IsEnabled)
            {
                canReceiveInput = false;
                _isEnabled = false;
                ChangeState(PPButtonState.Disabled);
            }
        }

        // Hover counts only in frames no touch drives and only for a pointer still active inside
        // the area, and the sprite changes only when that result flips.
        if (!touchUpdate && canReceiveInput)
        {
            var hover = TouchLayer.Hover;

            var isHoverAndOver = (hover != null) && (hover.State != PPTouchState.Canceled) && (hover.State != PPTouchState.Ended) && CheckPosition(hover.Position);
            if (isHoverAndOver != isHover)
            {
                ChangeState(isHoverAndOver ? PPButtonState.Hover : PPButtonState.Normal);
                isHover = isHoverAndOver;
            }
        }
	}
	
	public void EnableRenderers(bool value)
	{
		var renderers = GetComponentsInChildren<Renderer>();
		foreach (var renderer in renderers)
		{
			renderer.enabled = value;
		}
	}
	
	protected override void OnDestroy()
	{
        if (OpacityController != null)
            OpacityController.Unregister(this);
		base.OnDestroy();
	}

    void ChangeState(PPButtonState state)
    {
        // Same-state calls do nothing, so sprites and messages never repeat.
        if (_state == state)
            return;

        var oldState = _state;

        _state = state;

        switch (state)
        {
        case PPButtonState.Normal:
            visual.TryPlay(NormalState);
            break;
        case PPButtonState.Pressed:
            visual.TryPlay(PressedState);
            break;
        case PPButtonState.Disabled:
            // Without a disabled sprite, coming from Normal keeps the current sprite, while coming
            // from Pressed or Hover returns to the normal one; Hover below follows the same rule.
            if (_supportsDisable)
            {
                visual.TryPlay(DisabledState);
            }
            else if (oldState != PPButtonState.Normal)
            {
                visual.TryPlay(NormalState);
            }
            break;
        case PPButtonState.Hover:
            if (_supportsHover)
            {
                visual.TryPlay(HoverState);
            }
            else if (oldState != PPButtonState.Normal)
            {
                visual.TryPlay(NormalState);
            }
            break;
        }

        if (SendStateMessages)
        {
            // Between two non-normal states OnButtonStateNormal is sent first so listeners reset:
            // Disabled to Hover restores the opacity and shift helpers, which ignore Hover.
            if (state != PPButtonState.Normal && oldState != PPButtonState.Normal)
            {
                SendMessage("OnButtonStateNormal", this, SendMessageOptions.DontRequireReceiver);
            }

            switch (state)
            {
            case PPButtonState.Normal:
                SendMessage("OnButtonStateNormal", this, SendMessageOptions.DontRequireReceiver);
                break;
            case PPButtonState.Pressed:
                SendMessage("OnButtonStatePressed", this, SendMessageOptions.DontRequireReceiver);
                break;
            case PPButtonState.Disabled:
                SendMessage("OnButtonStateDisabled", this, SendMessageOptions.DontRequireReceiver);
                break;
            case PPButtonState.Hover:
                SendMessage("OnButtonStateHover", this, SendMessageOptions.DontRequireReceiver);
                break;
            }
        }
    }
}
