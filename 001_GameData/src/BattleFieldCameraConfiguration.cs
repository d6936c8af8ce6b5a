/*
 * Moves and zooms the orthographic battle camera between a zoomed-out view and a zoomed-in view,
 * following BattleScene.zoomIn. Each Update steps the y position and the size at moveSpeed and
 * zoomSpeed until both reach the target, and only then records the new state.
 */
using UnityEngine;

public class BattleFieldCameraConfiguration : MonoBehaviour
{
	public float maxWidth;
	public float maxOffset;
	public float moveSpeed;
	public float zoomSpeed;

	public float iPhoneZoomSize;
	public float iPhoneZoomPosition;

	private BattleScene _scene;

	private Transform _t;
	private Camera _cam;

	private enum State
	{
		None,
		ZoomIn,
		ZoomOut,
	}

	private State _currentState;

	private float _zoomInPosition;
	private float _zoomInSize;
	private float _maxSize;

	/// <summary>
	/// Computed once and cached, with 0 meaning "not yet computed". When the view at the original
	/// size is wider than maxWidth, the size is reduced to fit and then floored. With aspect 1.5,
	/// maxWidth 24 and size 10 the width is 30, so the size becomes 8.
	/// </summary>
	private float maxSize
	{
		get
		{
			if (_maxSize == 0f)
			{
				Camera cam = camera;
				_maxSize = AutoSingletonBehaviour<PPGraphicsCore>.current.originalCameraSize;

				float currentWidth = 2f * cam.aspect * _maxSize;

				if (!Mathf.Approximately(currentWidth, maxWidth)
				 && currentWidth > maxWidth)
				{
					_maxSize = 0.5f * maxWidth / cam.aspect;
				}

				_maxSize = Mathf.Floor(_maxSize);
			}

			return _maxSize;
		}
	}

	/// <summary>
	/// If the camera is smaller than maxSize, the current y and maxSize become the zoom-in target.
	/// Otherwise the size is clamped and the component is disabled, which stops Update.
	/// </summary>
	void OnPPGraphicsCoreConfigured()
	{
		Camera cam = camera;
		if (cam.orthographicSize < maxSize)
		{
			_zoomInPosition = transform.position.y;
			_zoomInSize = maxSize;
		}
		else
		{
			cam.orthographicSize = maxSize;
			enabled = false;
		}
	}

	void Start()
	{
		_scene = SingletonBehaviour<BattleScene>.current;

		_t = transform;
		_cam = camera;

		_cam.orthographicSize = maxSize;

		_currentState = State.ZoomOut;
	}

	void Update()
	{
		State targetState = _scene.zoomIn ? State.ZoomIn : State.ZoomOut;
		if (targetState == _currentState)
		{
			return;
		}

		bool positionComplete = false;
		bool sizeComplete = false;

		// None keeps the early-return check failing until both position and size have arrived.
		_currentState = State.None;

		// Zooming in lowers y and shrinks the size toward the zoom-in target, clamping each once
		// it passes.
		if (targetState == State.ZoomIn)
		{
			Vector3 position = _t.position;
			if (position.y > _zoomInPosition)
			{
				position.y -= moveSpeed * Time.deltaTime;
			}

			if (position.y <= _zoomInPosition)
			{
				positionComplete = true;
				position.y = _zoomInPosition;
			}
			_t.position = position;
			

			float size = _cam.orthographicSize;
			if (size > _zoomInSize)
			{
				size -= zoomSpeed * Time.deltaTime;
			}

			if (size <= _zoomInSize)
			{
				sizeComplete = true;
				size = _zoomInSize;
			}
			_cam.orthographicSize = size;
		}
		else 
		{
			// Zooming out raises y to 0 and grows the size to the core's original camera size.
			Vector3 position = _t.position;
			if (position.y < 0)
			{
				position.y += moveSpeed * Time.deltaTime;
			}

			if (position.y >= 0)
			{
				positionComplete = true;
				position.y = 0;
			}
			_t.position = position;


			float size = _cam.orthographicSize;
			if (size < AutoSingletonBehaviour<PPGraphicsCore>.current.originalCameraSize)
			{
				size += zoomSpeed * Time.deltaTime;
			}

			if (size >= AutoSingletonBehaviour<PPGraphicsCore>.current.originalCameraSize)
			{
				sizeComplete = true;
				size = AutoSingletonBehaviour<PPGraphicsCore>.current.originalCameraSize;
			}
			_cam.orthographicSize = size;
		}

		if (sizeComplete && positionComplete)
		{
			_currentState = targetState; 
		}
	}

	void OnDrawGizmos()
	{
		// Draws the allowed offset as a line down from the top edge of the camera view.
		Vector3 to = new Vector3(0f, camera.orthographicSize, 0f);

		Gizmos.DrawLine(to, to - new Vector3(0f, maxOffset, 0f));
	}
}
