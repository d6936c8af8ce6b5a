/*
 * Moves an object once, in Awake or, with applyOnStart, in Start. The move keeps its offset from a
 * screen edge, or scales its position about the center, when the camera view differs from the
 * design size held by PPGraphicsCore. It uses the first camera that renders the object's layer and
 * does nothing if there is none.
 */
using UnityEngine;

public class PPAnchor : MonoBehaviour
{
	public PPAnchorHorizontal horizontal;
	public PPAnchorVertical vertical;
	public bool applyOnStart;
	
	private void Awake()
	{
		if (!applyOnStart)
			Apply();
	}
	
	private void Start()
	{
		if (applyOnStart)
			Apply();
	}
	
	private void Apply()
	{
		var core = PPGraphicsCore.current;
		
		Camera camera = null;
		foreach (var cam in Camera.allCameras)
		{
			if ((cam.cullingMask & (1 << gameObject.layer)) != 0)
			{
				camera = cam;
				break;
			}
		}
		
		if (camera == null)
			return;
		
		float dx = 0f, dy = 0f;
		Transform reference = null;
		var position = Vector3.zero;
		
		if (horizontal != PPAnchorHorizontal.None)
		{
			// These are half widths: design 5 x 1.5 = 7.5 and current 5 x 2 = 10, so Right moves
			// +2.5 and Left moves -2.5.
			var originalWidth = core.originalCameraSize * core.originalAspect;
			var currentWidth = camera.orthographicSize * camera.aspect;
			if (!Mathf.Approximately(originalWidth, currentWidth))
			{
				if (horizontal == PPAnchorHorizontal.Left)
				{
					dx = -(currentWidth - originalWidth);
				}
				else if (horizontal == PPAnchorHorizontal.Right)
				{
					dx = currentWidth - originalWidth;
				}
				else if (horizontal == PPAnchorHorizontal.Center)
				{
					reference = transform;
					position = reference.position;
					// Example: x 6 with half widths 7.5 and 10 moves by 6 x (10/7.5 - 1) = 2.
					dx = position.x * (currentWidth / originalWidth - 1f);
				}
			}
			if (horizontal == PPAnchorHorizontal.CenterAsOrthographicSize && !Mathf.Approximately(core.originalCameraSize, camera.orthographicSize))
			{
				reference = transform;
				position = reference.position;
				dx = position.x * (camera.orthographicSize / core.originalCameraSize - 1f);
			}
		}
		// These are half heights: size 5 to 6 moves Top up 1 and Bottom down 1, and Center turns y
		// into 1.2 y.
		if (vertical != PPAnchorVertical.None && !Mathf.Approximately(core.originalCameraSize, camera.orthographicSize))
		{
			var originalHeight = core.originalCameraSize;
			var currentHeight = camera.orthographicSize;
			if (!Mathf.Approximately(originalHeight, currentHeight))
			{
				if (vertical == PPAnchorVertical.Top)
				{
					dy = currentHeight - originalHeight;
				}
				else if (vertical == PPAnchorVertical.Bottom)
				{
					dy = -(currentHeight - originalHeight);
				}
				else if (vertical == PPAnchorVertical.Center)
				{
					reference = transform;
					position = reference.position;
					dy = position.y * (currentHeight / originalHeight - 1f);
				}
			}
		}
		
		if (dx != 0f || dy != 0f)
		{
			// The edge modes never read the position above, so it is fetched here; z is kept.
			if (reference == null)
			{
				reference = transform;
				position = reference.position;
			}
			position.x += dx;
			position.y += dy;
			reference.position = position;
		}
	}
}
