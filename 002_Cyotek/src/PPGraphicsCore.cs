/*
 * Per-scene graphics settings. The design view is originalCameraSize high and originalAspect wide
 * (1364 x 768 pixels); on waking, the core makes the camera pixel-perfect for the screen (half the
 * screen height, in points on a retina screen) and sends OnPPGraphicsCoreConfigured to the camera's
 * object, whose scripts then clamp or zoom it. platformTags pick texture and font variants.
 */
using UnityEngine;

public class PPGraphicsCore : AutoSingletonBehaviour<PPGraphicsCore>
{
	public new Camera camera;
	public float originalCameraSize = 384f;
	public float originalAspect = 1364f / 768f;
	public bool isRetina;

	[System.NonSerialized]
	public string[] platformTags;

	/// <summary>
	/// True for the variant used when no tag matches: one that names no tags.
	/// </summary>
	public static bool AreDefaultTags(string[] tags)
	{
		return tags == null || tags.Length == 0;
	}

	public override void DoAwake()
	{
		platformTags = isRetina ? new string[] { "retina" } : new string[0];
		if (camera == null)
		{
			camera = Camera.main;
		}
		if (camera == null)
		{
			return;
		}
		camera.orthographicSize = Screen.height * (isRetina ? 0.25f : 0.5f);
		camera.SendMessage("OnPPGraphicsCoreConfigured", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Shifts a texture by half a texel on renderers that sample texel corners (Direct3D 9); no
	/// renderer here does, so the material is left as it is.
	/// </summary>
	public void CorrectMaterialTextureOffset(Material material, string property)
	{
	}
}
