using Cyotek.Drawing.BitmapFont;
using System;
using UnityEngine;

/// <summary>
/// Class describing the relevant data for a Photon bitmap font.
/// </summary>
[System.Serializable]
public class PPBitmapFontData
{
	/// <summary>
	/// The scaling factor to apply when digesting the font.
	/// </summary>
	public float scale = 1f;

	/// <summary>
	/// Used for fonts displaying over a horizontal range, provides an additional override of
	/// X pixels to the advance of a character's spacing. 
	/// </summary>
	public float xExtraSpace = 0;

	/// <summary>
	/// XML text describing the layout of the bitmap font in relation to its textures.
	/// </summary>
	public TextAsset data;

	/// <summary>
	/// An array pointing to the textures underlying this font (usually each possible character in
	/// separate pages, however more compact font-sheets may have multiple characters per page).
	/// </summary>
	public Texture[] textures;

	/// <summary>
	/// An array of platform tags that must correspond to the current platform tags used by the
	/// app for this bitmap font chart to be displayed.
	/// </summary>
	public string[] platformTags;

	/// <summary>
	/// The internal data already loaded from XML text (do not modify).
	/// </summary>
	[System.NonSerialized]
	internal BitmapFont font;

	/// <summary>
	/// An array of generated Unity materials used to display each page of the bitmap font.
	/// </summary>
	[System.NonSerialized]
	internal Material[] materials;
}

/// <summary>
/// Photon Pinball class describing a material bitmap font.
/// </summary>
public class PPBitmapFont : ScriptableObject
{
	/// <summary>
	/// A set of font faces compiled from a font chart
	/// </summary>
	/// <remarks>
	/// Mulitiple faces can be defined by using platform tag arrays in their member definitions.
	/// </remarks>
	public PPBitmapFontData[] fontData;

	/// <summary>
	/// The shader used to display the bitmap font.
	/// </summary>
	public Shader fontShader;

	/// <summary>
	/// Gets the font data corresponding to this instance.
	/// </summary>
	/// <returns>The data.</returns>
	private PPBitmapFontData GetData()
	{
		var tags = AutoSingletonBehaviour<PPGraphicsCore>.current.platformTags;
		int best = -1;
		PPBitmapFontData ret = null;
		for (int i = 0; i < fontData.Length; i++)
		{
			PPBitmapFontData item = fontData[i];
			int sum = 0;
			if (item.platformTags != null && item.platformTags.Length > 0)
			{
				for (int j = 0; j < tags.Length; j++)
				{
					if (Array.IndexOf(item.platformTags, tags[j]) >= 0)
					{
						sum++;
					}
				}
			}
			if (sum > best ||
				(sum == best && PPGraphicsCore.AreDefaultTags(item.platformTags)))
			{
				ret = item;
				best = sum;
			}
		}
		return ret;
	}

	/// <summary>
	/// Gets the loaded character information corresponding to the current display platform.
	/// </summary>
	/// <returns>Loaded bitmap font face data.</returns>
	public BitmapFont GetFontData()
	{
		PPBitmapFontData face = GetData();
		if (face == null)
		{
			return null;
		}
		if (face.font == null)
		{
			face.font = BitmapFontLoader.LoadFontFromText(face.data.text, face.xExtraSpace, face.scale);
		}
		return face.font;
	}

	/// <summary>
	/// Gets a material used to render the font.
	/// </summary>
	/// <returns>The material instance.</returns>
	/// <param name="i">The index of the desired page texture.</param>
	public Material GetPageMaterial(int i)
	{
		PPBitmapFontData item = this.GetData();
		if (item == null)
		{
			return null;
		}
		if (item.font == null)
		{
			item.font = BitmapFontLoader.LoadFontFromText(item.data.text, item.xExtraSpace, item.scale);
		}
		if (item.materials == null)
		{
			item.materials = new Material[item.font.Pages.Length];
		}
		if (item.materials[i] == null)
		{
			item.materials[i] = new Material(this.fontShader);
			item.materials[i].SetTexture("_MainTex", item.textures[i]);
			AutoSingletonBehaviour<PPGraphicsCore>.current.CorrectMaterialTextureOffset(item.materials[i], "_MainTex");
		}
		return item.materials[i];
	}
}
