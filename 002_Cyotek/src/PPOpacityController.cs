/*
 * Hands an opacity down to the sprites, labels, buttons and controllers that registered with it.
 * What they receive is this controller's opacity times the one its own parent controller
 * (opacityController) hands down, so 0.5 under 0.5 gives 0.25 and 0 anywhere above hides the
 * branch and stops the buttons in it. Before Start the opacity is startOpacity unless set; Start
 * runs once (later calls do nothing), registers with the parent and passes the value on.
 */
using System.Collections.Generic;
using UnityEngine;

public class PPOpacityController : MonoBehaviour, IPPOpaque, IPPOpacityControllable
{
	public PPOpacityController opacityController;
	public float startOpacity = 1f;

	[System.NonSerialized]
	protected bool _started;

	[System.NonSerialized]
	private List<IPPOpacityControllable> _controlled = new List<IPPOpacityControllable>();

	private float _opacity;
	private bool _opacityChanged;
	private float _parentOpacity = 1f;

	public virtual float opacity
	{
		get { return _opacityChanged ? _opacity : startOpacity; }
		set
		{
			if (opacity == value)
			{
				return;
			}
			_opacityChanged = true;
			_opacity = value;
			Propagate();
		}
	}

	/// <summary>
	/// The opacity handed down: this controller's opacity within its parent's.
	/// </summary>
	public float effectiveOpacity
	{
		get { return PPUtilities.Mul01(_parentOpacity, opacity); }
	}

	public virtual void Start()
	{
		if (_started)
		{
			return;
		}
		_started = true;
		if (opacityController != null)
		{
			opacityController.Register(this);
		}
		Propagate();
	}

	void OnDestroy()
	{
		if (opacityController != null)
		{
			opacityController.Unregister(this);
		}
	}

	/// <summary>
	/// Adds a receiver and hands it the current effective opacity at once.
	/// </summary>
	public void Register(IPPOpacityControllable controllable)
	{
		if (!_controlled.Contains(controllable))
		{
			_controlled.Add(controllable);
		}
		controllable.ControllerOpacityChanged(effectiveOpacity);
	}

	public void Unregister(IPPOpacityControllable controllable)
	{
		_controlled.Remove(controllable);
	}

	void IPPOpacityControllable.ControllerOpacityChanged(float value)
	{
		_parentOpacity = value;
		Propagate();
	}

	private void Propagate()
	{
		float value = effectiveOpacity;
		// A receiver may register or unregister others while being told, so a copy is walked.
		foreach (var controllable in _controlled.ToArray())
		{
			controllable.ControllerOpacityChanged(value);
		}
	}
}
