/*
 * Ping-pongs target's local position between the origin and origin plus offset inside a coroutine.
 * The opacity controller stops the coroutine while the object is hidden and restarts it when it
 * becomes visible.
 */
using System.Collections;
using UnityEngine;

public class PositionPulse : MonoBehaviour, IPPOpacityControllable
{
	public Transform target;
	public Vector3 offset;
	public float period;
	public EasingType easing;
	public PPOpacityController opacityController;

	float _elapsed;
	bool _originSet;
	Vector3 _origin;
	EasingFunc _easing;
	bool _animating;

	bool _visible = true;

	/// <summary>
	/// Acts only when opacity changes between zero and positive. The this and activeInHierarchy
	/// checks keep a coroutine from starting on a destroyed or inactive object.
	/// </summary>
	void IPPOpacityControllable.ControllerOpacityChanged(float value)
	{
		var visible = value > 0;
		if (visible == _visible)
			return;
		_visible = visible;
		if (_visible)
		{
			if (this && this.gameObject.activeInHierarchy && !_animating)
			{
				_animating = true;
				// The coroutine is started by name so the string StopCoroutine below can stop it.
				// _elapsed is kept, so the pulse resumes where it paused.
				StartCoroutine("Animate");
			}
		}
		else
		{
			if (_animating)
			{
				_animating = false;
				StopCoroutine("Animate");
			}
		}
	}

	public Vector3 origin
	{
		get { return _originSet ? _origin : target.localPosition; }
		set
		{
			_origin = value;
			_originSet = true;
		}
	}

	public void Refresh()
	{
		float t = Mathf.PingPong(_elapsed, period) / period;
		if (_easing != null)
		{
			t = _easing(0, 1, t);
		}
		// Uses _origin, which Start captures unless the origin setter ran first.
		target.localPosition = _origin + t * offset;
	}

	void Start()
	{
		_easing = Easings.easings[easing];
		if (!_originSet)
		{
			_origin = target.localPosition;
			_originSet = true;
		}
		if (opacityController)
		{
			opacityController.Register(this);
		}
		if (_visible && !_animating)
		{
			_animating = true;
			StartCoroutine("Animate");
		}
	}

	// Deactivation stops the pulse; showing the object again, while visible, goes on with it.
	void OnEnable()
	{
		if (_easing != null && _visible && !_animating)
		{
			_animating = true;
			StartCoroutine("Animate");
		}
	}

	void OnDisable()
	{
		_animating = false;
	}

	IEnumerator Animate()
	{
		while (true)
		{
			yield return null;
			_elapsed += Time.deltaTime;
			this.Refresh();
		}
	}

	void OnDestroy()
	{
		if (opacityController)
		{
			opacityController.Unregister(this);
		}
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawLine(this.transform.position, this.transform.position + this.offset);
	}
}
