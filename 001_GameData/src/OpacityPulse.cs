/*
 * Ping-pongs the opacity of the opaque component between startValue and stopValue, taking period
 * seconds each way, through the chosen easing.
 */
using UnityEngine;

public class OpacityPulse : MonoBehaviour
{
	public Component opaque;
	public float startValue, stopValue, period;
	public EasingType easing;

	IPPOpaque _opaque;
	float _elapsed;
	EasingFunc _easing;

	void Start()
	{
		// The cast fails unless the assigned component implements IPPOpaque.
		_opaque = (IPPOpaque)this.opaque;
		_easing = Easings.easings[easing];
	}

	void Update()
	{
		_elapsed += Time.deltaTime;
		float t = Mathf.PingPong(_elapsed, period) / period;
		_opaque.opacity = _easing(startValue, stopValue, t);
	}
}
