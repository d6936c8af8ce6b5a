/*
 * A text label drawn with a PPBitmapFont. The text is laid out in lines from the object's origin
 * downwards, one font line height apart ("\n" breaks a line), each line centred on x = 0; glyphs
 * follow the font's advances and kerning. The glyph quads are built into one mesh shown with the
 * font's first page; opacity works as on the other labels.
 */
using System.Collections.Generic;
using Cyotek.Drawing.BitmapFont;
using UnityEngine;

/// <summary>
/// Both components are required because Start fetches the MeshFilter and MeshRenderer once and
/// RebuildText and RecalculateOpacity use them without null checks.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class PPTextLabel : MonoBehaviour, IPPOpacityControllable, IPPOpaque
{
	public PPBitmapFont font;

	public string startText;

	public PPOpacityController opacityController;

	/// <summary>
	/// Only read once _textChanged is set; until then the text property falls back to startText.
	/// </summary>
	private string _text;
	private bool _textChanged;
	/// <summary>
	/// Only read once _opacityChanged is set; until then opacity reads as 1.
	/// </summary>
	private float _opacity;
	private bool _opacityChanged;
	/// <summary>
	/// The opacity handed down by the controller; it stays 1 when there is no controller or it has
	/// not called yet.
	/// </summary>
	private float _parentOpacity = 1f;
	/// <summary>
	/// The setters and the controller callback only store values before Start, because _filter and
	/// _renderer are not fetched yet; Start then builds the mesh once with whatever was stored.
	/// </summary>
	private bool _started;
	private MeshFilter _filter;
	private MeshRenderer _renderer;
	private Mesh _mesh;
	/// <summary>
	/// The vertex count of the current mesh, so that RecalculateOpacity can make a colors array of
	/// the same length without rebuilding the glyphs.
	/// </summary>
	private int _vertexCount;

	public string text
	{
		get { return _textChanged ? _text : (startText ?? string.Empty); }
		set
		{
			value = value ?? string.Empty;
			// Compares with the text currently shown, so assigning the same value (or null while
			// the text is empty) changes nothing and skips a rebuild.
			if (text == value)
			{
				return;
			}
			_textChanged = true;
			_text = value;
			if (_started)
			{
				RebuildText();
			}
		}
	}

	public float opacity
	{
		get { return _opacityChanged ? _opacity : 1f; }
		set
		{
			_opacityChanged = true;
			_opacity = value;
			if (_started)
			{
				RecalculateOpacity();
			}
		}
	}

	void IPPOpacityControllable.ControllerOpacityChanged(float value)
	{
		_parentOpacity = value;
		if (_started)
		{
			RecalculateOpacity();
		}
	}

	void Start()
	{
		// A second run would register with the controller twice and rebuild again.
		if (_started)
		{
			return;
		}
		if (opacityController != null)
		{
			opacityController.Register(this);
		}
		_filter = GetComponent<MeshFilter>();
		_renderer = GetComponent<MeshRenderer>();
		_started = true;
		RebuildText();
	}

	void OnDestroy()
	{
		if (opacityController != null)
		{
			opacityController.Unregister(this);
		}
		if (_mesh != null)
		{
			// The mesh is made in code with HideAndDontSave, so it is not freed along with this
			// object and must be destroyed here.
			Destroy(_mesh);
			_mesh = null;
		}
	}

	private float effectiveOpacity
	{
		get { return PPUtilities.Mul01(_parentOpacity, opacity); }
	}

	private void RecalculateOpacity()
	{
		// With the renderer off, a fully transparent label costs no draw at all.
		_renderer.enabled = effectiveOpacity > 0f;
		if (_mesh != null)
		{
			_mesh.colors32 = Colors(_vertexCount);
		}
	}

	private Color32[] Colors(int count)
	{
		Color32 c = Color.white;
		// Maps opacity 0..1 to alpha: 0.5 gives floor(128) = 128, and 1 gives 256, which the clamp
		// brings to 255.
		c.a = (byte)Mathf.Clamp(Mathf.FloorToInt(256f * effectiveOpacity), 0, 255);
		var colors = new Color32[count];
		for (int i = 0; i < count; i++)
		{
			colors[i] = c;
		}
		return colors;
	}

	/// <summary>
	/// Sums advances plus kerning the same way RebuildText moves its pen, so centring matches the
	/// drawn glyphs; characters missing from the font add nothing. Example: "AB" with advances 10
	/// and 12 and kerning -1 measures 21.
	/// </summary>
	private static float MeasureLine(BitmapFont data, string line)
	{
		float width = 0f;
		for (int i = 0; i < line.Length; i++)
		{
			Character c;
			if (data.Characters.TryGetValue(line[i], out c))
			{
				width += c.XAdvance + (i > 0 ? data.GetKerning(line[i - 1], line[i]) : 0f);
			}
		}
		return width;
	}

	private void RebuildText()
	{
		// With no font data the method returns early and the mesh from the last build stays as it
		// was.
		var data = font != null ? font.GetFontData() : null;
		if (data == null)
		{
			return;
		}
		var verts = new List<Vector3>();
		var uvs = new List<Vector2>();
		var tris = new List<int>();
		var lines = text.Split('\n');
		for (int l = 0; l < lines.Length; l++)
		{
			string line = lines[l];
			// Starts the pen half the line width left of 0 to centre the line; for the 21-wide
			// "AB" it starts at -10.5.
			float x = -0.5f * MeasureLine(data, line);
			// Line l has its top at -l × LineHeight, so the lines stack downwards from y = 0.
			float top = -l * data.LineHeight;
			for (int i = 0; i < line.Length; i++)
			{
				Character c;
				if (!data.Characters.TryGetValue(line[i], out c))
				{
					continue;
				}
				if (i > 0)
				{
					x += data.GetKerning(line[i - 1], line[i]);
				}
				// Glyphs with no area, such as a space, get no quad and only move the pen.
				if (c.Width > 0f && c.Height > 0f)
				{
					// Round to get pixel-perfect text.
					float left = Mathf.Round(x + c.Offset.x), upper = Mathf.Round(top - c.Offset.y);
					int v = verts.Count;
					// The corners go bottom-left, bottom-right, top-right, top-left. The quad
					// hangs down from the rounded top edge by the glyph height.
					verts.Add(new Vector3(left, upper - c.Height, 0f));
					verts.Add(new Vector3(left + c.Width, upper - c.Height, 0f));
					verts.Add(new Vector3(left + c.Width, upper, 0f));
					verts.Add(new Vector3(left, upper, 0f));
					// Bounds are in texels, counted from the top of the page. v is flipped because
					// Unity UVs run from the bottom. Example: y = 0 and height 16 on a 256-high
					// page give v0 = 0.9375 and v1 = 1.
					float u0 = c.Bounds.x / data.TextureSize.x, u1 = (c.Bounds.x + c.Bounds.width) / data.TextureSize.x;
					float v0 = 1f - (c.Bounds.y + c.Bounds.height) / data.TextureSize.y, v1 = 1f - c.Bounds.y / data.TextureSize.y;
					uvs.Add(new Vector2(u0, v0));
					uvs.Add(new Vector2(u1, v0));
					uvs.Add(new Vector2(u1, v1));
					uvs.Add(new Vector2(u0, v1));
					// The two triangles, (0,2,1) and (0,3,2), are clockwise when seen along +z,
					// which Unity draws as front faces.
					tris.AddRange(new int[] { v, v + 2, v + 1, v, v + 3, v + 2 });
				}
				x += c.XAdvance;
			}
		}

		if (_mesh == null)
		{
			_mesh = new Mesh();
			// The mesh is made once and reused by later rebuilds.
			_mesh.hideFlags = HideFlags.HideAndDontSave;
		}
		else
		{
			// Clearing first lets the new, possibly shorter, vertex array be set without old
			// triangles pointing past its end.
			_mesh.Clear();
		}
		// Kept so that opacity changes can recolour this exact vertex count.
		_vertexCount = verts.Count;
		_mesh.vertices = verts.ToArray();
		_mesh.uv = uvs.ToArray();
		_mesh.colors32 = Colors(verts.Count);
		// Triangles are set after the vertices they index.
		_mesh.triangles = tris.ToArray();
		_filter.sharedMesh = _mesh;
		// A font without pages leaves the renderer with no material.
		_renderer.sharedMaterial = data.Pages.Length > 0 ? font.GetPageMaterial(0) : null;
		// Applies the renderer's on or off state for the current opacity after a rebuild.
		RecalculateOpacity();
	}
}
