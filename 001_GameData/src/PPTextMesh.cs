/*
 * Gives the engine TextMesh on the same object a color and an opacity within an opacity controller:
 * the mesh shows color with its alpha times the effective opacity, and its renderer is off at 0.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class PPTextMesh : MonoBehaviour, IPPOpaque, IPPOpacityControllable
{
	public PPOpacityController opacityController;

	[SerializeField]
	private Color _color = Color.white;

	[SerializeField]
	private float _opacity = 1f;

	private float _parentOpacity = 1f;
	private TextMesh _textMesh;

	public TextMesh textMesh
	{
		get { return _textMesh != null ? _textMesh : (_textMesh = GetComponent<TextMesh>()); }
	}

	public string text
	{
		set { textMesh.text = value; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; UpdateColor(); }
	}

	public float opacity
	{
		get { return _opacity; }
		set { _opacity = value; UpdateColor(); }
	}

	void IPPOpacityControllable.ControllerOpacityChanged(float value)
	{
		_parentOpacity = value;
		UpdateColor();
	}

	void Start()
	{
		if (opacityController != null)
		{
			opacityController.Register(this);
		}
		UpdateColor();
	}

	void OnDestroy()
	{
		if (opacityController != null)
		{
			opacityController.Unregister(this);
		}
	}

	private void UpdateColor()
	{
		if (textMesh == null)
		{
			return;
		}
		float effectiveOpacity = PPUtilities.Mul01(_parentOpacity, _opacity);
		Color c = _color;
		c.a *= effectiveOpacity;
		textMesh.color = c;
		var meshRenderer = GetComponent<Renderer>();
		if (meshRenderer != null)
		{
			meshRenderer.enabled = effectiveOpacity > 0f;
		}
	}
}
