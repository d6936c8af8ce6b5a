/*
 * Shared core of the touch buttons: hit testing against TouchArea, finding the touch layer that
 * feeds input, and firing a tap. Subclasses decide when a tap happens and call DoTap, which plays
 * the tap sound, invokes Tap and can send a message up the hierarchy.
 */
using System;
using UnityEngine;

public abstract class PPButtonBase : MonoBehaviour
{
	public PPAudioClipAlias TapSound;
	public Rect TouchArea;
	public Action<PPButtonBase> Tap;
	public bool SendMessageOnTap;
	public bool TriggerOnCancel;
	
	public int Index;
    public string Tag;
	
	public GameObject ObjectReference;
	public Component ComponentReference;
	
	PPTouchLayer _touchLayer;
	PPSound _sound;
	
	public bool IsEnabled = true;
	public bool ShouldReceiveInput = true;

    /// <summary>
    /// Hides Component.transform and is set in Awake, so an overriding Awake must call base.Awake
    /// before any hit test.
    /// </summary>
    protected Transform transform;

    public PPTouchLayer TouchLayer
	{
		get
		{ 
			// Resolved once: the nearest TouchLayerArea up the hierarchy, or else the manager's
			// ground layer; use the setter to change it later.
			if (_touchLayer == null)
			{
				_touchLayer = ScanLayer();
				if (_touchLayer == null)
				{
					_touchLayer = PPTouchManager.current.groundLayer;
				}
			}
			return _touchLayer; 
		}
		set { _touchLayer = value; }
	}
	
	public bool fireAction { get; protected set; }
	
	Rect _rect;
	int _rectFrame;
	public bool CheckPosition(Vector2 p)
	{
		// Rebuilt once per frame from world position and lossyScale, with rotation ignored:
		// position (2,1), area (-0.5,-0.5,1,1) and scale 2 give x 1 to 3 and y 0 to 2.
		if (_rectFrame != Time.frameCount)
		{
			_rectFrame = Time.frameCount;
			var pos = transform.position;
			var scale = transform.lossyScale;
			_rect.Set(pos.x + TouchArea.x * scale.x, pos.y + TouchArea.y * scale.y, TouchArea.width * scale.x, TouchArea.height * scale.y);
		}
		return _rect.Contains(p);
	}
	
	PPTouchLayer ScanLayer()
	{
		for (var t = transform; t != null; t = t.parent)
		{
			var area = t.GetComponent<TouchLayerArea>();
			if (area == null)
				continue;

            return area.Layer;
		}
		return null;
	}
	
	protected virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = IsEnabled ? Color.yellow : Color.gray;
		
		var pos = base.transform.position;
		var scale = base.transform.lossyScale;
		var area = this.TouchArea;

		Gizmos.DrawLine(new Vector3(pos.x + area.xMin * scale.x, pos.y + area.yMin * scale.y, pos.z), new Vector3(pos.x + area.xMax * scale.x, pos.y + area.yMin * scale.y, pos.z));
		Gizmos.DrawLine(new Vector3(pos.x + area.xMax * scale.x, pos.y + area.yMin * scale.y, pos.z), new Vector3(pos.x + area.xMax * scale.x, pos.y + area.yMax * scale.y, pos.z));
		Gizmos.DrawLine(new Vector3(pos.x + area.xMax * scale.x, pos.y + area.yMax * scale.y, pos.z), new Vector3(pos.x + area.xMin * scale.x, pos.y + area.yMax * scale.y, pos.z));
		Gizmos.DrawLine(new Vector3(pos.x + area.xMin * scale.x, pos.y + area.yMax * scale.y, pos.z), new Vector3(pos.x + area.xMin * scale.x, pos.y + area.yMin * scale.y, pos.z));
	}

    protected virtual void Awake()
	{
		if (TapSound != null)
		{
			_sound = TapSound.RequestSound();
		}

        transform = base.transform;
    }

    protected virtual void OnDestroy()
	{
		Tap = null;
		PPSoundManager.current.ReleaseSound(_sound);
	}

	protected void DoTap()
	{
		if (!IsEnabled)
			return;
		
		if (_sound != null)
			PPSoundManager.current.PlaySound(_sound);
		else
			PPSoundManager.current.PlaySound(TapSound);
		
		if (Tap != null)
			Tap(this);
		
		// The message goes to this object and its ancestors; a button named Play sends
		// OnButtonPlayTap, and a missing receiver is not an error.
		if(SendMessageOnTap)
			SendMessageUpwards("OnButton" + name + "Tap", this, SendMessageOptions.DontRequireReceiver);
	}
}
