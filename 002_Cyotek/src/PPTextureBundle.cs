using UnityEngine;

/// <summary>
/// Describes the relevant data for an individual texture in a texture bundle (such as the texture's
/// path or the set of platforms it should be used on).
/// </summary>
[System.Serializable]
public class PPTextureBundleItem
{
	/// <summary>
	/// Whether or not this texture resides in Unity's StreamingAssets folder.
	/// </summary>
	public bool isStreamingAsset;

	/// <summary>
	/// Path to retrieve the texture file from when materializing a material from a texture bundle
	/// sharing this item.
	/// </summary>
	public string path;

	/// <summary>
	/// A set of platform tags to use when determining which texture variant to use when
	/// materializing a texture bundle.
	/// </summary>
	public string[] platformTags;
}

/// <summary>
/// A custom scriptable object that can generate a PPMaterial that corresponds to the current
/// platform.
/// </summary>
public class PPTextureBundle : ScriptableObject, IPPMaterialFactory
{
	/// <summary>
	/// Shader to use when generating material.
	/// </summary>
	public Shader shader;

	/// <summary>
	/// The texture variants available in this bundle.
	/// </summary>
	public PPTextureBundleItem[] textures;

	[System.NonSerialized]
	private PPMaterial _effectiveMaterial;

	[System.NonSerialized]
	private PPTextureBundleItem _item;

	void IPPMaterialFactory.FreeMaterial(PPMaterial material)
	{
		if (_effectiveMaterial == material)
		{
			_effectiveMaterial = null;
		}
	}

	/// <summary>
	/// Transforms this texture bundle into a material using the appropriate texture for display
	/// on the current platform.
	/// </summary>
	public PPMaterial AcquireMaterial()
	{
		if (_effectiveMaterial == null)
		{
			if (_item == null)
			{
				string[] tags = AutoSingletonBehaviour<PPGraphicsCore>.current.platformTags;
				int sum = -1;
				for (int i = 0; i < this.textures.Length; i++)
				{
					PPTextureBundleItem item = this.textures[i];
					int currentSum = 0;
					if (item.platformTags != null && item.platformTags.Length > 0)
					{
						for (int j = 0; j < tags.Length; j++)
						{
							if (System.Array.IndexOf(item.platformTags, tags[j]) >= 0)
							{
								currentSum++;
							}
						}
					}
					if (currentSum > sum
						|| (currentSum == sum && PPGraphicsCore.AreDefaultTags(item.platformTags)))
					{
						_item = item;
						sum = currentSum;
					}
				}
				if (_item == null)
				{
					return null;
				}
			}
			_effectiveMaterial = new PPMaterial(this, this.shader != null ? this.shader : Shader.Find("RalteNex/Sprite"), _item.path,
				_item.isStreamingAsset ? PPTextureStorage.StreamingAsset : PPTextureStorage.Resource);
			return _effectiveMaterial;
		}
		else
		{
			return _effectiveMaterial.Retain();
		}
	}
}
