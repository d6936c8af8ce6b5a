/*
 * Builds a single-line text mesh from a Unity Font's glyph data and draws it through the attached
 * MeshFilter and MeshRenderer. The text, color, opacity, scale and offset properties return the
 * start* inspector values until first assigned. Start copies any unassigned start values into the
 * backing fields, registers with an optional opacity controller, then sets opacity and builds the
 * mesh. After Start, most setters rebuild the whole mesh, but opacity changes only rewrite vertex
 * alpha and toggle the renderer. A font texture rebuild also rebuilds the mesh.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
[AddComponentMenu("PP Graphics/Unity Text Label")]
public class PPUnityTextLabel : MonoBehaviour, IPPOpacityControllable, IPPOpaque {
	public Font font;
	public Material material;
	public TextAnchor anchor;

	public string startText;
	public TextAlignment alignment = TextAlignment.Center;
	public Color startColor = Color.white;
	public float startOpacity = 1f;
	public Vector2 startScale = Vector2.one;
	public Vector2 startOffset = Vector2.zero;
	public int startSize;

	public PPOpacityController opacityController;
	/// <summary>
	/// Opacity pushed in by the controller. It is multiplied with this label's own opacity and
	/// defaults to 1, so a label without a controller is unaffected.
	/// </summary>
	float _parentOpacity = 1f;
	/// <summary>
	/// Before Start this value is only stored, because _renderer has not been fetched yet. Start's
	/// RecalculateOpacity call applies it.
	/// </summary>
	void IPPOpacityControllable.ControllerOpacityChanged(float value) {
		_parentOpacity = value;
		if(_started) {
			RecalculateOpacity();
		}
	}

	string _text;
	public string text {
		get { return _textChanged ? _text : (startText ?? string.Empty); }
		set {
			if(value == null) {
				value = string.Empty;
			}
			// Null has already been turned into empty, so assigning null to an empty label is a
			// no-op and causes no rebuild.
			if(_text == value) {
				return;
			}
			_textChanged = true;
			_text = value;
			if(_started) {
				RebuildText();
			}
		}
	}

	Color _color;
	public Color color {
		get { return _colorChanged ? _color : startColor; }
		set {
			if(_color == value) {
				return;
			}
			_colorChanged = true;
			_color = value;
			if(_started) {
				RebuildText();
			}
		}
	}

	float _opacity;
	public float opacity {
		get { return _opacityChanged ? _opacity : startOpacity; }
		set {
			if(_opacity == value) {
				return;
			}
			_opacityChanged = true;
			_opacity = value;
			if(_started) {
				RecalculateOpacity();
			}
		}
	}

	Vector2 _scale;
	public Vector2 scale {
		get { return _scaleChanged ? _scale : startScale; }
		set {
			if(_scale == value) {
				return;
			}
			_scaleChanged = true;
			_scale = value;
			if(_started) {
				RebuildText();
			}
		}
	}

	Vector2 _offset;
	public Vector2 offset {
		get { return _offsetChanged ? _offset : startOffset; }
		set {
			if(_offset == value) {
				return;
			}
			_offsetChanged = true;
			_offset = value;
			if(_started) {
				RebuildText();
			}
		}
	}

	/// <summary>
	/// Product of parent and own opacity. It becomes the alpha of every vertex colour.
	/// </summary>
	float _effectiveOpacity;

	bool _textChanged;
	bool _colorChanged;
	bool _opacityChanged,
		_scaleChanged,
		_offsetChanged;

	/// <summary>
	/// Gates every setter because _filter and _renderer are assigned only in Start.
	/// </summary>
	bool _started;

	MeshFilter _filter;
	MeshRenderer _renderer;
	Mesh _mesh;

	void Start() {
		if(_started) {
			return;
		}

		if(font != null) {
			font.textureRebuildCallback += OnTextureRebuild;
		}

		// From here on, the rest of the code reads the backing fields directly instead of going
		// through the getters.
		if(!_textChanged) {
			_textChanged = true;
			_text = startText ?? string.Empty;
		}
		if(!_colorChanged) {
			_colorChanged = true;
			_color = startColor;
		}
		if(!_opacityChanged) {
			_opacityChanged = true;
			_opacity = startOpacity;
		}
		if(opacityController != null) {
			opacityController.Register(this);
		}
		if(!_scaleChanged) {
			_scaleChanged = true;
			_scale = startScale;
		}
		if(!_offsetChanged) {
			_offsetChanged = true;
			_offset = startOffset;
		}

		_filter = GetComponent<MeshFilter>();
		_renderer = GetComponent<MeshRenderer>();
		// Runs before RebuildText so _effectiveOpacity is ready for the new vertex colours. On the
		// first run _mesh is null, so only the renderer is toggled.
		RecalculateOpacity();
		RebuildText();
		_started = true;
	}

	void OnDestroy() {
		if(font != null) {
			font.textureRebuildCallback -= OnTextureRebuild;
		}
		if(opacityController != null) {
			opacityController.Unregister(this);
		}
		// The mesh uses HideAndDontSave, so it must be destroyed explicitly.
		if(_mesh) {
			Destroy(_mesh);
			_mesh = null;
		}
	}

	bool _rebuilding;
	/// <summary>
	/// RequestCharactersInTexture can itself trigger this callback. The flag ignores that re-entry
	/// because the surrounding rebuild is already running.
	/// </summary>
	void OnTextureRebuild() {
		if(_rebuilding) {
			return;
		}
		RebuildText();
	}

	void RecalculateOpacity() {
		_effectiveOpacity = PPUtilities.Mul01(_parentOpacity, _opacity);
		// Zero opacity hides the renderer rather than drawing fully transparent quads.
		if(_effectiveOpacity == 0f) {
			_renderer.enabled = false;
			return;
		}
		_renderer.enabled = true;
		if(_mesh != null) {
			Color32[] colors = _mesh.colors32;
			for(int index = colors.Length - 1; index >= 0; index--) {
				// For example, opacity 0.5 gives floor(128) = 128, and 1.0 gives 256, which is
				// clamped to 255.
				colors[index].a = (byte)Mathf.Clamp(Mathf.FloorToInt(256f * _effectiveOpacity), 0, 255);
			}
			_mesh.colors32 = colors;
		}
	}

	void RebuildText() {
		var t = _text;
		if(!string.IsNullOrEmpty(t)) {
			_rebuilding = true;
			// Glyphs must be in the font texture at startSize before GetCharacterInfo can report
			// them.
			font.RequestCharactersInTexture(t, startSize);
			_rebuilding = false;
		}

		// The first pass measures the line. Worked example: two glyphs with advance 10, bearing 1
		// and quad width 8 give origX = 1 and origWidth = 9 + (10 - 8) + 9 = 20.
		bool hasPrevious = false;
		var previous = default(CharacterInfo);
		float origX = 0f, origWidth = 0f;
		Vector2 off = this.offset;
		int count = 0;
		for(int index = 0, length = t.Length; index < length; index++) {
			var c = t[index];
			CharacterInfo charInfo;
			// Characters the font cannot supply are skipped in both passes.
			if(!font.GetCharacterInfo(c, out charInfo, startSize)) {
				continue;
			}
			if(hasPrevious) {
				origWidth += previous.width - previous.vert.width;
			}
			origWidth += charInfo.vert.x + charInfo.vert.width;
			if(!hasPrevious) {
				origX += charInfo.vert.x;
				hasPrevious = true;
			}
			// Whitespace adds to the width but gets no quad, so it is not counted.
			if(!char.IsWhiteSpace(c)) {
				count++;
			}
			previous = charInfo;
		}
		// With nothing visible, the mesh is released and the filter and renderer are cleared.
		if(count == 0) {
			if(_mesh != null) {
				_filter.sharedMesh = null;
				_renderer.sharedMaterial = null;
				Destroy(_mesh);
				_mesh = null;
			}
			return;
		}
	
		// Each visible character needs four vertices and two triangles, which is six indices.
		var verts = new Vector3[4 * count];
		var uvs = new Vector2[4 * count];
		var tris = new int[6 * count];

		// Using the example above with scale 1: Left gives -1, Right gives -20, and Center gives
		// -0.5 * (1 + 20) = -10.5.
		float startX;
		if(alignment == TextAlignment.Left) {
			startX = -origX * _scale.x;
		} else if(alignment == TextAlignment.Right) {
			startX = -origWidth * _scale.x;
		} else {
			startX = -0.5f * (origX + origWidth) * _scale.x;
		}
		float startY = 0f;
		int verIndex = 0, triIndex = 0;
		for(int index = 0, length = t.Length; index < length; index++) {
			var c = t[index];
			CharacterInfo charInfo;
			if(!font.GetCharacterInfo(c, out charInfo, startSize)) {
				continue;
			}
			if(!char.IsWhiteSpace(c)) {
				AppendSprite(
					startX + off.x,
					startY + off.y,
					charInfo,
					verts, uvs, tris,
					ref verIndex, ref triIndex);
			}
			// Advances by the scaled glyph advance, whitespace included.
			startX += charInfo.width * _scale.x;
		}

		if(_mesh == null) {
			_mesh = new Mesh();
			_mesh.hideFlags = HideFlags.HideAndDontSave;
		} else {
			// Clearing first stops the old triangles from pointing past a shorter new vertex
			// array.
			_mesh.Clear();
		}

		_mesh.vertices = verts;
		_mesh.uv = uvs;

		var cols = new Color32[verts.Length];
		var ns = new Vector3[verts.Length];
		// One colour fills every vertex, carrying the same alpha rule as RecalculateOpacity.
		Color32 lineCol = _color;
		lineCol.a = (byte)Mathf.Clamp(Mathf.FloorToInt(256f * _effectiveOpacity), 0, 255);
		for(int index = verts.Length - 1; index >= 0; index--) {
			cols[index] = lineCol;
			ns[index] = Vector3.forward;
		}
		_mesh.colors32 = cols;
		_mesh.normals = ns;

		_mesh.triangles = tris;

		_filter.sharedMesh = _mesh;
		// Falls back to the font's own material when none is set.
		_renderer.sharedMaterial = material == null ? font.material : material;
	}

	void AppendSprite(
		float x, float y,
		CharacterInfo c,
		Vector3[] vertices,
		Vector2[] uvs,
		int[] triangles,
		ref int vi, ref int ti) {
		x += c.vert.x * _scale.x;
		y += c.vert.y * _scale.y;
		// Round to get pixel-perfect text.
		x = Mathf.Round(x);
		y = Mathf.Round(y);
		// For flipped glyphs, the corner order is rotated by one so the fixed UV order below lines
		// up with the glyph's texture layout.
		if(!c.flipped) {
			vertices[vi].Set(x, y, 0f);
			vertices[vi + 1].Set(x + c.vert.width * _scale.x, y, 0f);
			vertices[vi + 2].Set(x + c.vert.width * _scale.x, y + c.vert.height * _scale.y, 0f);
			vertices[vi + 3].Set(x, y + c.vert.height * _scale.y, 0f);
		} else {
			vertices[vi + 1].Set(x, y, 0f);
			vertices[vi + 2].Set(x + c.vert.width * _scale.x, y, 0f);
			vertices[vi + 3].Set(x + c.vert.width * _scale.x, y + c.vert.height * _scale.y, 0f);
			vertices[vi].Set(x, y + c.vert.height * _scale.y, 0f);
		}

		float u = c.uv.xMin;
		float v = c.uv.yMax;
		float w = c.uv.width;
		// The UVs start at the top-left corner (yMax), and the negative height walks v downward to
		// match vertex order.
		float h = -c.uv.height;
		uvs[vi].Set(u, v);
		uvs[vi + 1].Set(u + w, v);
		uvs[vi + 2].Set(u + w, v + h);
		uvs[vi + 3].Set(u, v + h);

		// Two triangles, 0-1-2 and 0-2-3, cover the quad.
		triangles[ti] = vi;
		triangles[ti + 1] = vi + 1;
		triangles[ti + 2] = vi + 2;
		triangles[ti + 3] = vi;
		triangles[ti + 4] = vi + 2;
		triangles[ti + 5] = vi + 3;

		vi += 4;
		ti += 6;
	}
}
