/*
 * Turns the engine's touches and left mouse button into PPTouchInfo records once a frame; Update
 * is public and guarded, so a script may run it first. A new pointer goes to the top layer under
 * it (the enabled TouchLayerArea added last that contains it, else groundLayer) and reads Began
 * for that frame, Moved while held, then Ended for one frame, or Canceled when the engine cancels
 * it or its layer goes away, before the manager drops its own handle. The mouse pointer gives the
 * layer under it a Hover record: Began, Moved, Passive while still, Ended once it left. Escape
 * marks the top layer Canceled for the frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class PPTouchManager : AutoSingletonBehaviour<PPTouchManager>
{
	const int MouseFingerId = -1;

	readonly List<PPTouchLayer> _layers = new List<PPTouchLayer>();
	readonly List<PPTouchInfo> _touches = new List<PPTouchInfo>();
	readonly List<PPTouchInfo> _seen = new List<PPTouchInfo>();
	PPTouchLayer _groundLayer;
	Vector2 _mouse;
	int _frame = -1;

	public PPTouchLayer groundLayer
	{
		get { return _groundLayer ?? (_groundLayer = new PPTouchLayer(null)); }
	}

	internal void AddLayer(PPTouchLayer layer)
	{
		_layers.Remove(layer);
		_layers.Add(layer);
	}

	public void Update()
	{
		if (_frame == Time.frameCount)
			return;
		_frame = Time.frameCount;

		// What ended last frame has been seen by every reader; the manager's handle goes now.
		for (int i = _touches.Count - 1; i >= 0; i--)
		{
			var t = _touches[i];
			if (!t.Data.Detached)
				continue;
			if (t.Data.Layer != null)
				t.Data.Layer.touches.Remove(t);
			_touches.RemoveAt(i);
			t.Release();
		}

		groundLayer.Canceled = false;
		for (int i = _layers.Count - 1; i >= 0; i--)
		{
			var layer = _layers[i];
			layer.Canceled = false;
			if (layer.area == null || !layer.area.enabled || !layer.area.gameObject.activeInHierarchy)
				RemoveLayer(i);
		}

		_seen.Clear();
		var touches = Input.touches;
		for (int i = 0; i < touches.Length; i++)
		{
			var touch = touches[i];
			var info = Find(touch.fingerId);
			if (info != null)
				Move(info, touch.position, touch.phase == TouchPhase.Ended, touch.phase == TouchPhase.Canceled);
			else if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
				info = Begin(PPTouchInfo.Init(touch), touch.position);
			if (info != null)
				_seen.Add(info);
		}

		Vector2 mouse = Input.mousePosition;
		if (touches.Length == 0 && Input.GetMouseButton(0))
		{
			var info = Find(MouseFingerId);
			if (info != null)
				Move(info, mouse, false, false);
			else
				info = Begin(PPTouchInfo.InitMouse(MouseFingerId), mouse);
			_seen.Add(info);
		}

		// A pointer the engine no longer lists has been lifted.
		foreach (var t in _touches)
		{
			if (t.Data.Detached || _seen.Contains(t))
				continue;
			if (t.Data.State != PPTouchState.Canceled)
				t.Data.State = PPTouchState.Ended;
			t.Data.Detached = true;
		}

		var top = LayerAt(mouse);
		var moved = mouse != _mouse;
		_mouse = mouse;
		UpdateHover(groundLayer, top, mouse, moved);
		foreach (var layer in _layers)
			UpdateHover(layer, top, mouse, moved);

		if (Input.GetKeyDown(KeyCode.Escape))
			(_layers.Count > 0 ? _layers[_layers.Count - 1] : groundLayer).Canceled = true;
	}

	PPTouchInfo Find(int fingerId)
	{
		foreach (var t in _touches)
		{
			if (t.Data.FingerId == fingerId && !t.Data.Detached)
				return t;
		}
		return null;
	}

	public PPTouchLayer LayerAt(Vector2 screen)
	{
		for (int i = _layers.Count - 1; i >= 0; i--)
		{
			if (_layers[i].Contains(screen))
				return _layers[i];
		}
		return groundLayer;
	}

	PPTouchInfo Begin(PPTouchInfo info, Vector2 screen)
	{
		var layer = LayerAt(screen);
		var data = info.Data;
		data.Layer = layer;
		data.ScreenPosition = data.ScreenOrigin = screen;
		data.Position = data.Origin = layer.ToWorld(screen);
		layer.touches.Add(info);
		_touches.Add(info);
		return info;
	}

	void Move(PPTouchInfo info, Vector2 screen, bool ended, bool canceled)
	{
		var data = info.Data;
		data.ScreenPosition = screen;
		if (data.Layer != null)
			data.Position = data.Layer.ToWorld(screen);
		// A record cancelled with its layer stays Canceled until the pointer lifts.
		if (data.State != PPTouchState.Canceled)
			data.State = canceled ? PPTouchState.Canceled : ended ? PPTouchState.Ended : PPTouchState.Moved;
		data.Detached = ended || canceled;
	}

	void RemoveLayer(int index)
	{
		var layer = _layers[index];
		_layers.RemoveAt(index);
		foreach (var t in layer.touches)
		{
			if (t.Data.State != PPTouchState.Ended)
				t.Data.State = PPTouchState.Canceled;
			t.Data.Layer = null;
		}
		layer.touches.Clear();
		if (layer.Hover != null)
		{
			layer.Hover.Release();
			layer.Hover = null;
		}
	}

	void UpdateHover(PPTouchLayer layer, PPTouchLayer top, Vector2 mouse, bool moved)
	{
		var hover = layer.Hover;
		if (hover != null && hover.Data.State == PPTouchState.Ended)
		{
			hover.Release();
			layer.Hover = hover = null;
		}
		if (layer != top)
		{
			if (hover != null)
				hover.Data.State = PPTouchState.Ended;
			return;
		}
		if (hover == null)
		{
			layer.Hover = hover = PPTouchInfo.InitMouse(MouseFingerId);
			hover.Data.Layer = layer;
			hover.Data.ScreenOrigin = mouse;
			hover.Data.Origin = layer.ToWorld(mouse);
		}
		else
		{
			hover.Data.State = moved ? PPTouchState.Moved : PPTouchState.Passive;
		}
		hover.Data.ScreenPosition = mouse;
		hover.Data.Position = layer.ToWorld(mouse);
	}
}
