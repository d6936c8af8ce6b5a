/*
 * A text label drawn with a PPBitmapFont. The text is laid out in lines from the object's origin
 * downwards, one font line height apart: "\n" breaks a line, and with wrapWidth above 0 a line
 * breaks at the last space that keeps it within wrapWidth. Each line is aligned on x = 0 (left edge,
 * right edge or center), glyphs follow the font's advances and kerning, and everything is scaled by
 * size / the font's size (size 0 keeps the font's own size). The glyph quads are built into one mesh
 * shown with the font's first page; opacity works as on the other labels.
 */
using System.Collections.Generic;
using Cyotek.Drawing.BitmapFont;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class PPTextLabel : MonoBehaviour, IPPOpacityControllable, IPPOpaque
{
	public PPBitmapFont font;
	public TextAlignment alignment = TextAlignment.Center;
	public float size;
	public float wrapWidth;

	public string startText;
	public Color startColor = Color.white;
	public float startOpacity = 1f;

	public PPOpacityController opacityController;

	private string _text;
	private bool _textChanged;
	private float _opacity;
	private bool _opacityChanged;
	private float _parentOpacity = 1f;
	private bool _started;
	private MeshFilter _filter;
	private MeshRenderer _renderer;
	private Mesh _mesh;
	private int _vertexCount;

	public string text
	{
		get { return _textChanged ? _text : (startText ?? string.Empty); }
		set
		{
			value = value ?? string.Empty;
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
		get { return _opacityChanged ? _opacity : startOpacity; }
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
		_renderer.enabled = effectiveOpacity > 0f;
		if (_mesh != null)
		{
			_mesh.colors32 = Colors(_vertexCount);
		}
	}

	private Color32[] Colors(int count)
	{
		Color32 c = startColor;
		c.a = (byte)Mathf.Clamp(Mathf.FloorToInt(256f * effectiveOpacity * startColor.a), 0, 255);
		var colors = new Color32[count];
		for (int i = 0; i < count; i++)
		{
			colors[i] = c;
		}
		return colors;
	}

	/// <summary>
	/// Splits text into lines at "\n" and, with a wrap width, at the last space that fits.
	/// </summary>
	private List<string> SplitLines(BitmapFont data, float scale)
	{
		var lines = new List<string>();
		foreach (var paragraph in text.Split('\n'))
		{
			string line = paragraph;
			while (wrapWidth > 0f && MeasureLine(data, line) * scale > wrapWidth)
			{
				int cut = line.Length;
				while ((cut = line.LastIndexOf(' ', cut - 1)) > 0 && MeasureLine(data, line.Substring(0, cut)) * scale > wrapWidth)
				{
				}
				if (cut <= 0)
				{
					break;
				}
				lines.Add(line.Substring(0, cut));
				line = line.Substring(cut + 1);
			}
			lines.Add(line);
		}
		return lines;
	}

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
		var data = font != null ? font.GetFontData() : null;
		if (data == null)
		{
			return;
		}
		float scale = size > 0f && data.FontSize > 0 ? size / data.FontSize : 1f;
		var verts = new List<Vector3>();
		var uvs = new List<Vector2>();
		var tris = new List<int>();
		var lines = SplitLines(data, scale);
		for (int l = 0; l < lines.Count; l++)
		{
			string line = lines[l];
			float width = MeasureLine(data, line) * scale;
			float x = alignment == TextAlignment.Left ? 0f : alignment == TextAlignment.Right ? -width : -0.5f * width;
			float top = -l * data.LineHeight * scale;
			for (int i = 0; i < line.Length; i++)
			{
				Character c;
				if (!data.Characters.TryGetValue(line[i], out c))
				{
					continue;
				}
				if (i > 0)
				{
					x += data.GetKerning(line[i - 1], line[i]) * scale;
				}
				if (c.Width > 0f && c.Height > 0f)
				{
					// Round to get pixel-perfect text.
					float left = Mathf.Round(x + c.Offset.x * scale), upper = Mathf.Round(top - c.Offset.y * scale);
					int v = verts.Count;
					verts.Add(new Vector3(left, upper - c.Height * scale, 0f));
					verts.Add(new Vector3(left + c.Width * scale, upper - c.Height * scale, 0f));
					verts.Add(new Vector3(left + c.Width * scale, upper, 0f));
					verts.Add(new Vector3(left, upper, 0f));
					float u0 = c.Bounds.x / data.TextureSize.x, u1 = (c.Bounds.x + c.Bounds.width) / data.TextureSize.x;
					float v0 = 1f - (c.Bounds.y + c.Bounds.height) / data.TextureSize.y, v1 = 1f - c.Bounds.y / data.TextureSize.y;
					uvs.Add(new Vector2(u0, v0));
					uvs.Add(new Vector2(u1, v0));
					uvs.Add(new Vector2(u1, v1));
					uvs.Add(new Vector2(u0, v1));
					tris.AddRange(new int[] { v, v + 2, v + 1, v, v + 3, v + 2 });
				}
				x += c.XAdvance * scale;
			}
		}

		if (_mesh == null)
		{
			_mesh = new Mesh();
			_mesh.hideFlags = HideFlags.HideAndDontSave;
		}
		else
		{
			_mesh.Clear();
		}
		_vertexCount = verts.Count;
		_mesh.vertices = verts.ToArray();
		_mesh.uv = uvs.ToArray();
		_mesh.colors32 = Colors(verts.Count);
		_mesh.triangles = tris.ToArray();
		_filter.sharedMesh = _mesh;
		_renderer.sharedMaterial = data.Pages.Length > 0 ? font.GetPageMaterial(0) : null;
		RecalculateOpacity();
	}
}
