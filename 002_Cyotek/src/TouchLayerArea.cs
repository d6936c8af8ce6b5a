/*
 * Puts a touch layer over the screen (FullScreen) or over TouchArea around this object. Buttons
 * below it in the hierarchy read this layer; while the area is enabled, a pointer that starts
 * inside it goes here and not to the layers under it. The area enabled last is on top.
 */
using UnityEngine;

public class TouchLayerArea : MonoBehaviour
{
	public bool FullScreen;
	public Rect TouchArea;

	PPTouchLayer _layer;

	public PPTouchLayer Layer
	{
		get { return _layer ?? (_layer = new PPTouchLayer(this)); }
	}

	void OnEnable()
	{
		PPTouchManager.current.AddLayer(Layer);
	}
}
