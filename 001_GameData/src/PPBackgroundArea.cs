/*
 * A background showing only uvArea of its image (from textureBundle, or a texture or material set
 * directly). UpdateUV applies a changed uvArea or size; RequireUnload has the bundle's texture
 * unloaded as soon as this background lets it go.
 */
using UnityEngine;

public class PPBackgroundArea : PPBackground
{
	public Rect uvArea = new Rect(0f, 0f, 1f, 1f);
	public PPTextureBundle textureBundle;

	private PPMaterial _bundleMaterial;
	private bool _requireUnload;

	protected override Rect uvRect
	{
		get { return uvArea; }
	}

	protected override void Start()
	{
		if (textureBundle != null)
		{
			_bundleMaterial = textureBundle.AcquireMaterial();
			if (_bundleMaterial != null)
			{
				if (_requireUnload)
				{
					_bundleMaterial.RequireUnload();
				}
				material = _bundleMaterial.material;
			}
		}
		base.Start();
	}

	protected override void OnDestroy()
	{
		if (_bundleMaterial != null)
		{
			_bundleMaterial.Release();
			_bundleMaterial = null;
		}
		base.OnDestroy();
	}

	public void UpdateUV()
	{
		UpdateMesh();
	}

	public void RequireUnload()
	{
		_requireUnload = true;
		if (_bundleMaterial != null)
		{
			_bundleMaterial.RequireUnload();
		}
	}
}
