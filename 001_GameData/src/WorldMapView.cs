/*
 * Scrolls an orthographic world-map camera inside a map rectangle whose top-left corner is this
 * object's position and whose extent is size. The camera moves by touch or mouse drag, by hovering
 * near screen edges, or by an eased move to a point. Start computes the camera bounds once, and
 * AdjustCamera is the only method here that moves the camera, rounding and clamping each time.
 * Each Update polls the touch manager, follows or picks up a drag, edge-scrolls when no drag is
 * held, then advances any pending MoveTo. A drag or edge scroll cancels a pending move, and MoveTo
 * is ignored while a drag is held.
 */
using UnityEngine;

using RalteNex;

public class WorldMapView : MonoBehaviour
{
	public Vector2 size;

	public float scrollSpeed;
	public float scrollRadius;

	public Camera worldCamera;
	
	/// <summary>
	/// Allowed range for the camera centre, set in Start so the view stays on the map; SetLimit can
	/// later pull the right edge in.
	/// </summary>
	private Vector2 _cameraMin;
	private Vector2 _cameraMax;
	/// <summary>
	/// Half the camera's visible width in world units: orthographic size times aspect.
	/// </summary>
	private float _camWidth2;

	private Transform _cameraTransform;

	// Touch
	private PPTouchLayer _touchLayer;
	/// <summary>
	/// Drag touch that currently owns the camera, retained when it began; null when none.
	/// </summary>
	private PPTouchInfo _currentTouch;
	/// <summary>
	/// Screen position of the drag on the previous frame, used to work out each frame's shift.
	/// </summary>
	private Vector3 _previousScreenPos;

	// Movement
	private bool _started;
	
	private bool _move;
	/// <summary>
	/// Unit direction of the pending eased move.
	/// </summary>
	private Vector2 _moveDirection;
	/// <summary>
	/// Total length of the pending move; _movedDistance is linear progress along it, and
	/// _movePrevious is the eased distance reached last frame.
	/// </summary>
	private float _moveDistance;
	private float _movedDistance;
	private float _movePrevious;

	/// <summary>
	/// Extra world width past the furthest node that SetLimit keeps in view.
	/// </summary>
	public float nodeVisibleRadius = 350f;

	/// <summary>
	/// Jumps the camera straight to the point, clamped to bounds, and cancels any eased move.
	/// </summary>
	public void Focus(Vector2 point)
	{
		_move = false;
		
		AdjustCamera(point - (Vector2)_cameraTransform.position);
	}

	public void MoveTo(Vector2 point)
	{
		// A held drag owns the camera, so a requested move is dropped rather than queued.
		if(_currentTouch != null)
			return;
		
		// Clamping the target first makes the eased distance equal how far the camera can actually
		// travel.
		point.x = Mathf.Clamp(point.x, _cameraMin.x, _cameraMax.x);
		point.y = Mathf.Clamp(point.y, _cameraMin.y, _cameraMax.y);

		// The returned value serves as the move length and the out value as its direction; a
		// length near zero starts no move, so DoMove never divides by zero.
		_moveDistance = Extensions.Normalize(point - (Vector2)_cameraTransform.position, out _moveDirection);
		if(_moveDistance > float.Epsilon)
		{
			_movedDistance = 0f;
			_movePrevious = 0f;
			_move = true;
		}
	}

	/// <summary>
	/// Maps y to depth: y 0 gives ObjectsStart 50 and y equal to -size.y gives ObjectsEnd 40; for
	/// example size.y 1000 and y -500 give 45. Lerp clamps, so y above 0 stays at 50.
	/// </summary>
	public float GetZForY(float y)
	{
		return Mathf.Lerp(WorldMapLayers.ObjectsStart, WorldMapLayers.ObjectsEnd, -y / size.y);
	}

	public void Start()
	{
		// Start is public, so another caller may run it before Unity does; the flag stops a second
		// call from redoing setup.
		if(_started)
			return;
		_started = true;
		
		Vector3 pos = transform.position;
		
		_touchLayer = AutoSingletonBehaviour<PPTouchManager>.current.groundLayer;
		_cameraTransform = worldCamera.transform;
		
		// orthographicSize is half the visible height in world units.
		float camHeight = worldCamera.orthographicSize;
		_camWidth2 = camHeight * worldCamera.aspect;

		// Keeps the view between pos.x and pos.x + size.x; for example pos.x 0, size.x 2000 and
		// half width 500 allow centres from 500 to 1500.
		_cameraMin.x = pos.x + _camWidth2;
		_cameraMax.x = _cameraMin.x + size.x - 2f * _camWidth2;

		// The map extends downward from pos.y, so centres run from pos.y - size.y + halfHeight up
		// to pos.y - halfHeight.
		_cameraMax.y = pos.y - camHeight;
		_cameraMin.y = _cameraMax.y - size.y + 2f * camHeight;
	}

	void AdjustCamera(Vector2 shift)
	{
		Vector3 cam = _cameraTransform.position;

		// Each axis is rounded to whole world units, then clamped into the current bounds.
		cam.x = Mathf.Clamp(Mathf.Round(cam.x + shift.x), _cameraMin.x, _cameraMax.x);
		cam.y = Mathf.Clamp(Mathf.Round(cam.y + shift.y), _cameraMin.y, _cameraMax.y);

		_cameraTransform.position = cam;
	}

	void Update()
	{
		#region Touch

		// Update touches
		AutoSingletonBehaviour<PPTouchManager>.current.Update();
		
		// Update current touch
		if(_currentTouch != null)
		{
			// An ended or cancelled drag frees the camera, so a new touch or edge scroll can take
			// over in the same frame.
			if(_currentTouch.State == PPTouchState.Ended || _currentTouch.State == PPTouchState.Cancelled)
			{
				_currentTouch = null;
			}
			else if(_currentTouch.State == PPTouchState.Moved)
			{
				// Once the drag has moved 32 pixels from its origin it is upgraded to exclusive;
				// the squared length avoids a square root.
				if(!_currentTouch.IsExclusive)
				{
					Vector2 dist = _currentTouch.ScreenPosition - _currentTouch.ScreenOrigin;
					if(dist.sqrMagnitude >= 32 * 32)
						_currentTouch.UpgradeToExclusive();
				}
				// Last frame's screen position in world space minus the touch's current world
				// position, so the map follows the finger: dragging right moves the camera left.
				Vector3 shift = _touchLayer.camera.ScreenToWorldPoint(_previousScreenPos) - (Vector3)_currentTouch.Position;
				_previousScreenPos = _currentTouch.ScreenPosition;
				AdjustCamera(shift);
			}
		}

		// Find new touch
		if(_currentTouch == null)
		{
			// Only a touch in the Began state is taken, the first one found wins, and Retain keeps
			// it across later frames.
			foreach(PPTouchInfo touch in _touchLayer.Touches)
			{
				if(touch.State != PPTouchState.Began)
					continue;
				
				_currentTouch = touch.Retain();
				// A new drag cancels any eased move.
				_move = false;
				_previousScreenPos = touch.ScreenPosition;
				break;
			}
		}

		#endregion

		#region Mouse hover

		if(_currentTouch == null)
		{
			// Edge scrolling runs only while no drag holds the camera and the hover pointer is
			// still live.
			PPTouchInfo hover = AutoSingletonBehaviour<PPTouchManager>.current.groundLayer.Hover;
			if(hover != null && hover.State != PPTouchState.Ended && hover.State != PPTouchState.Cancelled)
			{
				Vector2 scrollDirection = Vector2.zero;
				Vector2 hoverPos = hover.ScreenPosition;
				
				// Within scrollRadius pixels of an edge the axis direction becomes -1 or 1; for
				// example scrollRadius 20 on a 1920-pixel-wide screen scrolls when x is below 20
				// or above 1900.
				if(hoverPos.x < scrollRadius)
				{
					scrollDirection.x = -1f;
				}
				else if(hoverPos.x > Screen.width - scrollRadius)
				{
					scrollDirection.x = 1f;
				}
				
				if(hoverPos.y < scrollRadius)
				{
					scrollDirection.y = -1f;
				}
				else if(hoverPos.y > Screen.height - scrollRadius)
				{
					scrollDirection.y = 1f;
				}
				
				if(scrollDirection != Vector2.zero)
				{
					_move = false;
					// Moves scrollSpeed world units per second along each active axis, and cancels
					// any eased move.
					AdjustCamera(scrollDirection * (scrollSpeed * Time.deltaTime));
				}
			}
		}
		
		#endregion

		#region Move

		if(_move)
		{
			DoMove();
		}

		#endregion
	}
	
	void DoMove()
	{
		// Linear progress grows by 120 world units per second; the last step is capped at the full
		// distance and ends the move.
		_movedDistance += Time.deltaTime * 120f;
		if(_movedDistance >= _moveDistance)
		{
			_movedDistance = _moveDistance;
			_move = false;
		}
		
		// Moving by the difference between this frame's and last frame's eased values makes the
		// steps add up to _moveDistance; for example a distance of 240 takes two seconds.
		float next = Easings.easeInOutCubic(0f, _moveDistance, _movedDistance / _moveDistance);
		float step = next - _movePrevious;
		_movePrevious = next;
		
		AdjustCamera(step * _moveDirection);
	}

	/// <summary>
	/// Pulls the right bound in so the view reaches nodeVisibleRadius past maxX, but never past the
	/// map width and never narrower than one screen. For example, with half width 500, size.x 3000,
	/// maxX 1200 and radius 350, addX is 1550 and the largest centre x is the smallest plus 550.
	/// </summary>
	public void SetLimit(float maxX)
	{
		float addX = Mathf.Max(2f * _camWidth2, Mathf.Min(size.x, maxX + nodeVisibleRadius));
		
		_cameraMax.x = _cameraMin.x + addX - 2f * _camWidth2;
		
		// A zero shift reapplies rounding and clamping, pulling back a camera that now lies past
		// the new bound.
		AdjustCamera(Vector2.zero);
	}
	
}
