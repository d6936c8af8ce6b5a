/*
 * Ping-pongs target's local scale between its origin and targetScale, taking period seconds each
 * way, through the chosen easing.
 */
using UnityEngine;

public class ScalePulse : MonoBehaviour
{
	public Transform target;
	public Vector3 targetScale = Vector3.one;
	public float period;
	public EasingType easing;

	float _elapsed;
	bool _originSet;
	Vector3 _origin;
	EasingFunc _easing;

	public Vector3 origin
	{
		get { return _originSet ? _origin : target.localScale; }
		set
		{
			_origin = value;
			_originSet = true;
		}
	}

	public void Refresh()
	{
		// With period 1 and 1.5 s elapsed, PingPong gives 0.5, so before easing the scale is
		// halfway back toward origin.
		float t = Mathf.PingPong(_elapsed, period) / period;
		if (_easing != null)
		{
			t = _easing(0, 1, t);
		}
		target.localScale = Vector3.Lerp(_origin, targetScale, t);
	}
	
	void Start()
	{
		_easing = Easings.easings[easing];
		if (!_originSet)
		{
			_origin = target.localScale;
			_originSet = true;
		}
	}

	void Update()
	{
		_elapsed += Time.deltaTime;
		this.Refresh();
	}
}
