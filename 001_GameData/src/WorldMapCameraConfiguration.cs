/*
 * On graphics-core configuration, lowers the camera's orthographic size to the core's original
 * size, never enlarging it.
 */
using UnityEngine;

public class WorldMapCameraConfiguration : MonoBehaviour
{
	public float iPhoneZoomSize;
	
	private void OnPPGraphicsCoreConfigured()
	{		
		var cam = camera;
		var orth = AutoSingletonBehaviour<PPGraphicsCore>.current.originalCameraSize;
		
		if (cam.orthographicSize < orth) return;
		cam.orthographicSize = orth;
	}
}
