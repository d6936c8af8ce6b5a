/*
 * A sprite with whole units cut off its sides: UpdateCrop applies crop, shrinking the quad and its
 * texture area alike, so cutting 16 off the right of a 64 wide sprite keeps its left 48 and the left
 * three quarters of the image. width and height are the uncut size.
 */
using System;
using UnityEngine;

public class PPCroppedSprite : PPSprite
{
	[Serializable]
	public struct Crop
	{
		public int left, right, top, bottom;
	}

	public Crop crop;

	public float width
	{
		get { return GetSpriteArea().width; }
	}

	public float height
	{
		get { return GetSpriteArea().height; }
	}

	public void UpdateCrop()
	{
		UpdateMesh();
	}

	protected override void AdjustArea(ref Rect area, ref Rect uvArea)
	{
		if (area.width <= 0f || area.height <= 0f)
		{
			return;
		}
		float left = Mathf.Clamp01(crop.left / area.width), right = Mathf.Clamp01(crop.right / area.width);
		float bottom = Mathf.Clamp01(crop.bottom / area.height), top = Mathf.Clamp01(crop.top / area.height);
		area = new Rect(area.x + left * area.width, area.y + bottom * area.height,
			Mathf.Max(0f, 1f - left - right) * area.width, Mathf.Max(0f, 1f - bottom - top) * area.height);
		uvArea = new Rect(uvArea.x + left * uvArea.width, uvArea.y + bottom * uvArea.height,
			Mathf.Max(0f, 1f - left - right) * uvArea.width, Mathf.Max(0f, 1f - bottom - top) * uvArea.height);
	}
}
