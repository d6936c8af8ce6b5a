/*
 * One plane of touch input: PPTouchManager gives each new pointer to the top layer under it, and
 * the layer lists those records in Touches until they are dropped. Hover is the mouse pointer
 * while it is over this layer, Canceled is set for the frame the layer was cancelled (Escape), and
 * camera converts screen points to world points: the one that draws the area's object, or the
 * main camera for the ground layer.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class PPTouchLayer
{
	public class TouchesCollection : ReadOnlyCollection<PPTouchInfo>
	{
		public TouchesCollection(IList<PPTouchInfo> list) : base(list) { }
	}

	internal readonly TouchLayerArea area;
	internal readonly List<PPTouchInfo> touches = new List<PPTouchInfo>();

	internal PPTouchLayer(TouchLayerArea area)
	{
		this.area = area;
		Touches = new TouchesCollection(touches);
	}

	public TouchesCollection Touches { get; private set; }

	public PPTouchInfo Hover { get; internal set; }

	public bool Canceled { get; internal set; }

	public Camera camera
	{
		get
		{
			if (area != null)
			{
				int mask = 1 << area.gameObject.layer;
				var cameras = Camera.allCameras;
				for (int i = cameras.Length - 1; i >= 0; i--)
				{
					if ((cameras[i].cullingMask & mask) != 0)
						return cameras[i];
				}
			}
			return Camera.main;
		}
	}

	internal Vector2 ToWorld(Vector2 screen)
	{
		var cam = camera;
		return cam != null ? (Vector2)cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f)) : screen;
	}

	internal bool Contains(Vector2 screen)
	{
		if (area.FullScreen)
			return true;
		// Like PPButtonBase.CheckPosition: the area scaled by lossyScale around the position.
		var p = ToWorld(screen);
		var pos = area.transform.position;
		var scale = area.transform.lossyScale;
		var r = area.TouchArea;
		return new Rect(pos.x + r.x * scale.x, pos.y + r.y * scale.y, r.width * scale.x, r.height * scale.y).Contains(p);
	}
}
