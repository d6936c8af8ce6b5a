/*
 * Turns a sideways drag that starts inside touchArea into a grabbed slide. Touches that begin
 * there are retained as candidates. The first to move farther than grabOffset becomes the
 * exclusive current touch if onStart allows it. Its x distance from its origin goes to onOffset
 * every frame, then to onStop when the touch ends or the component is disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelSlider : MonoBehaviour
{
	public Rect touchArea;
	public float grabOffset = 25;
	public Func<PanelSlider, bool> onStart;
	public Action<PanelSlider, float> onStop;
	public Action<PanelSlider, float> onOffset;

	PPTouchLayer _touchLayer;
	readonly List<PPTouchInfo> _touches = new List<PPTouchInfo>(1);
	PPTouchInfo _currentTouch;
	/// <summary>
	/// This is set on enable, so touchArea is tested relative to where the object stood at that
	/// moment.
	/// </summary>
	Vector2 _center;

	public PPTouchLayer touchLayer
	{
		get
		{
			// Falls back to the ground layer when no TouchLayerArea on this object supplies a
			// layer.
			if (this._touchLayer == null)
			{
				var area = this.GetComponent<TouchLayerArea>();
				if (area != null)
				{
					this._touchLayer = area.Layer;
				}
			}
			if (this._touchLayer == null)
			{
				this._touchLayer = PPTouchManager.current.groundLayer;
			}
			return this._touchLayer;
		}
		set { _touchLayer = value; }
	}

	public bool grabbed { get { return this._currentTouch != null; } }

	public float offset
	{
		get
		{
			if (this._currentTouch == null)
				return 0;
			return _currentTouch.Position.x - _currentTouch.Origin.x;
		}
	}

	void Update()
	{
		if (_currentTouch != null)
		{
			this.ProcessCurrentTouch();
		}
		// This is checked again rather than using else, so a frame that ends a drag can already
		// collect new candidates.
		if (_currentTouch == null)
		{
			this.ProcessTouches();
		}
	}

	void OnEnable()
	{
		_center = transform.position;
	}

	void OnDisable()
	{
		if (_currentTouch != null)
		{
			if (this.onStop != null)
			{
				this.onStop(this, _currentTouch.Position.x - _currentTouch.Origin.x);
			}
			_currentTouch.Release();
			_currentTouch = null;
		}
		for (int i = _touches.Count - 1; i >= 0; --i)
		{
			_touches[i].Release();
		}
		_touches.Clear();
	}

	void OnDestroy()
	{
		this.onStart = null;
		this.onStop = null;
		this.onOffset = null;
	}

	void ProcessCurrentTouch()
	{
		switch (_currentTouch.State)
		{
		case PPTouchState.Released:
		case PPTouchState.Interrupted:
			// The offset is read before Release, so the final value reaches onOffset and then
			// onStop.
			float offset = _currentTouch.Position.x - _currentTouch.Origin.x;
			_currentTouch.Release();
			_currentTouch = null;
			if (this.onOffset != null)
			{
				this.onOffset(this, offset);
			}
			if (this.onStop != null)
			{
				this.onStop(this, offset);
			}
			break;
		case PPTouchState.Continued:
			if (this.onOffset != null)
			{
				this.onOffset(this, _currentTouch.Position.x - _currentTouch.Origin.x);
			}
			break;
		}
	}

	void ProcessTouches()
	{
		// Iterates backwards so that RemoveAt leaves the unvisited indices intact.
		for (int i = _touches.Count - 1; i >= 0; --i)
		{
			var touch = _touches[i];
			if (touch.State == PPTouchState.Released || touch.State == PPTouchState.Interrupted || touch.IsRetainedExclusive)
			{
				touch.Release();
				_touches.RemoveAt(i);
			}
			else if (touch.State == PPTouchState.Continued)
			{
				float offset = touch.Position.x - touch.Origin.x;

				// With grabOffset 25, a drag of 30 units to the left gives an offset of −30 and
				// grabs; a purely vertical drag never grabs.
				if (Mathf.Abs(offset) > this.grabOffset)
				{
					bool canStart = true;
					if (onStart != null)
					{
						canStart = this.onStart(this);
					}
					if (canStart)
					{
						touch.UpgradeToExclusive();
						_currentTouch = touch;
					}
					else
					{
						touch.Release();
					}
					_touches.RemoveAt(i);
					// Scanning stops once one touch is decided; if it was grabbed, the remaining
					// candidates are released below.
					break;
				}
			}
		}
		if (this._currentTouch != null)
		{
			for (int i = _touches.Count - 1; i >= 0; --i)
			{
				_touches[i].Release();
			}
			_touches.Clear();
			if (this.onOffset != null)
			{
				this.onOffset(this, _currentTouch.Position.x - _currentTouch.Origin.x);
			}
		}
		else
		{
			for (int i = touchLayer.Touches.Count - 1; i >= 0; --i)
			{
				var touch = touchLayer.Touches[i];
				// Only touches in their first frame are taken, so a finger that is already moving
				// elsewhere cannot start a slide.
				if (touch.State == PPTouchState.Began && !touch.IsRetainedExclusive && this.touchArea.Contains(touch.Position - this._center))
				{
					_touches.Add(touch.Retain());
				}
			}
		}
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		PPGizmos.DrawRect(this.touchArea, this.transform.position, Vector2.one);
	}
}
