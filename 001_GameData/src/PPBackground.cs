/*
 * A full image on a quad of size, centered on the object, shown with material (or with a plain
 * material over texture) and faded by opacity. The quad is built at Start, so size is set before
 * the component is enabled. Opacity is kept within 0 to 1, so a fade that adds to it ends at exactly 1.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class PPBackground : MonoBehaviour, IPPOpaque
{
	public Vector2 size;

	[SerializeField]
	private float _opacity = 1f;

	private Material _ownMaterial;
	private PPSpriteMesh _mesh;

	public Material material
	{
		set { GetComponent<MeshRenderer>().sharedMaterial = value; }
	}

	public Texture texture
	{
		set
		{
			if (_ownMaterial == null)
			{
				_ownMaterial = new Material(Shader.Find("RalteNex/Sprite"));
			}
			_ownMaterial.mainTexture = value;
			material = _ownMaterial;
		}
	}

	public float opacity
	{
		get { return _opacity; }
		set { _opacity = Mathf.Clamp01(value); UpdateOpacity(); }
	}

	protected virtual Rect uvRect
	{
		get { return new Rect(0f, 0f, 1f, 1f); }
	}

	protected virtual void Start()
	{
		UpdateMesh();
	}

	protected virtual void OnDestroy()
	{
		PPSpriteMeshFactory.Release(_mesh);
		_mesh = null;
		if (_ownMaterial != null)
		{
			Destroy(_ownMaterial);
		}
	}

	protected void UpdateMesh()
	{
		var area = new Rect(-0.5f * size.x, -0.5f * size.y, size.x, size.y);
		if (_mesh == null)
		{
			_mesh = PPSpriteMeshFactory.Acquire(area, Vector2.one, Vector2.zero, uvRect, this);
			GetComponent<MeshFilter>().sharedMesh = _mesh.Mesh;
		}
		else
		{
			_mesh.Adjust(area, Vector2.one, Vector2.zero, uvRect);
		}
		UpdateOpacity();
	}

	private void UpdateOpacity()
	{
		GetComponent<MeshRenderer>().enabled = _opacity > 0f;
		if (_mesh != null)
		{
			Color32 c = new Color32(255, 255, 255, (byte)Mathf.Clamp(Mathf.FloorToInt(256f * _opacity), 0, 255));
			for (int i = _mesh.Colors.Length - 1; i >= 0; i--)
			{
				_mesh.Colors[i] = c;
			}
			_mesh.Mesh.colors32 = _mesh.Colors;
		}
	}
}
