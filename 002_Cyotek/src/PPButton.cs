/*
 * Touch button without visual states. Each Update it follows one retained touch and fires when
 * that touch ends inside the area, or on a layer cancel when TriggerOnCancel is set, then looks
 * for a new touch that began inside. fireAction is true only in the frame a tap fires.
 */
using UnityEngine;

/// <summary>
/// PPButton é responsável pelo input de botões arbitrários
/// </summary>
public class PPButton : PPButtonBase, IPPOpacityControllable
{
    void IPPOpacityControllable.ControllerOpacityChanged(float value)
    {
        // Input is accepted only while the controller's opacity is above zero.
        _parentEnabled = value > 0f;
    }

	public bool exclusiveTouch;
	public PPOpacityController opacityController;

	PPTouchInfo _currentTouch;
	
	bool _inside = false;
    bool _parentEnabled = true;
	
	public void Start()
	{
		if (opacityController != null)
			opacityController.Register(this);
	}
	
	protected override void OnDestroy()
	{
		if (opacityController != null)
			opacityController.Unregister(this);
		base.OnDestroy();
	}

	public void Update()
	{
		fireAction = false;

        // Blocking input drops any held touch without a tap.
        if (!_parentEnabled || !IsEnabled || !ShouldReceiveInput)
        {
            if (_currentTouch != null)
            {
                _currentTouch.Release();
                _currentTouch = null;
            }
            return;
        }

        bool wasTap = false;
		
		if (TriggerOnCancel && TouchLayer.Canceled)
		{
			wasTap = true;
		}
		
		if (_currentTouch != null)
		{
			switch (_currentTouch.State)
			{
			case PPTouchState.Canceled:
				_currentTouch.Release();
				_currentTouch = null;
				break;
			case PPTouchState.Ended:
				
				try
				{
					// Only the end position decides the tap, and the finally block releases the
					// touch even if the test throws.
					var inside = CheckPosition(_currentTouch.Position);
					if (inside)
					{
						wasTap = true;
					}
				}
				finally
				{
					_currentTouch.Release();
					_currentTouch = null;
				}
				break;
			}
		}
		
		// This also runs right after a touch ended above, so a touch begun this frame is taken at
		// once; scanning from the end, the first match wins.
		if (_currentTouch == null)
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
					if (exclusiveTouch)
						_currentTouch = touch.RetainExclusive();
					else
						_currentTouch = touch.Retain();
					break;
				}
			}
		}
		
		if (wasTap)
		{
			fireAction = true;
			DoTap();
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
}
