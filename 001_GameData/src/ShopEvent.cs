/*
 * A map-node event acting as a shop. Awake collects the ShopItem children, and Fire shows the
 * enabled ones in a ShopPopup and waits until it is destroyed. The shop is visible only while it
 * is both active and holding the hero. When visible, it enables its button and starts a vertical
 * pulse; the accent shows while any item has stock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalteNex;

public class ShopEvent : NodeEvent
{
	public PPButtonBase		button;
	public Transform		pulseTransform;
	public float			pulseDistance;
	public float			pulsePeriod = 2f;
	public PPOpacityController accent;

	private ShopItem[]		_items;
	private bool			_active;
	private bool			_hasHero;
	private bool			_visible;
	private bool			_accentVisible;
	private Vector3			_position;

	public Dictionary<string, ShopItem>	items { get; private set; }

	/// <summary>
	/// Returns false until Awake has filled _items, then true when any item has an amount above 0.
	/// </summary>
	public override bool isAutoActivated
	{
		get
		{
			if (_items == null)
				return false;
			for (int i = 0; i < _items.Length; i++)
				if (_items[i].amount > 0)
					return true;
			return false;
		}
	}

	public ShopItem FindItem(string name)
	{
		ShopItem item;
		// Returns null for unknown names.
		if (!items.TryGetValue(name, out item))
			return null;
		return item;
	}

	public override IEnumerator Fire()
	{
		ShopPopup shopPopup = (ShopPopup)Instantiate(node.map.shopPopupPrototype, new Vector3(0, 0, WorldMapLayers.Popup), Quaternion.identity);
		foreach (ShopItem i in _items)
		{
			if (i.isEnabled)
				shopPopup.items.Add(i);
		}
		shopPopup.gameObject.SetActive(true);
		while (shopPopup)
			yield return null;
	}

	public override void Configure(ElementaryDictionary config)
	{
		base.Configure(config);

		ElementaryDictionary items = config.Dictionary("items");
		// Each child item is configured from the entry under its own name inside the items
		// dictionary.
		foreach (ShopItem i in _items)
		{
			ElementaryDictionary ei = items.Dictionary(i.name);
			i.Configure(ei);
		}
	}

	public override void SetActive (bool active)
	{
		_active = active;
		SetVisible(_hasHero && _active);
	}

	public override void SetHasHero (bool hasHero)
	{
		_hasHero = hasHero;
		SetVisible(_hasHero && _active);
	}

	public override string GetSpotSprite ()
	{
		int n = 0;
		for (int i = 0; i < _items.Length; i++)
			n += _items[i].amount;
		return n > 0 ? "spot_active" : "spot_common";
	}

	protected override void Awake()
	{
		base.Awake();
		if (button != null)
		{
			button.Tap = OnTap;
			button.IsEnabled = _visible;
		}
		_items = GetComponentsInChildren<ShopItem>();
		items = new Dictionary<string, ShopItem>(_items.Length);
		foreach (ShopItem i in _items)
		{
			i.shop = this;
			items[i.name] = i;
		}
		if (pulseTransform != null)
		{
			_position = pulseTransform.position;
		}
		accent.opacity = 0f;
	}

	/// <summary>
	/// The accent is rechecked on every call, but the button and pulse change only when visibility
	/// actually flips.
	/// </summary>
	private void SetVisible(bool visible)
	{
		base.SetActive(visible);

		bool hasUnlockedItems = visible;
		if (hasUnlockedItems)
		{
			hasUnlockedItems = false;
			for (int i = 0; i < _items.Length; i++)
			{
				if (_items[i].amount > 0)
				{
					hasUnlockedItems = true;
					break;
				}
			}
		}
		if (_accentVisible != hasUnlockedItems)
		{
			_accentVisible = hasUnlockedItems;
			accent.opacity = _accentVisible ? 1 : 0;
		}

		if (_visible == visible)
			return;
		_visible = visible;
		if (button != null)
			button.IsEnabled = visible;

		if (pulseTransform != null)
		{
			if (visible)
				StartCoroutine("Pulse");
			else
			{
				StopCoroutine("Pulse");
				// Puts the pulsed transform back at its rest position captured in Awake.
				pulseTransform.position = _position;
			}
		}
	}

	private IEnumerator Pulse()
	{
		float phase = 0;
		Vector3 pos = _position;
		while (true)
		{
			yield return null;
			phase += Time.deltaTime;

			// Example: with period 2, phase ping-pongs 0→2→0 and is scaled to 0..1, then eased, so
			// the transform dips up to pulseDistance below rest and returns over 4 seconds.
			pos.y = _position.y - Easings.easeInQuad(0, pulseDistance, Mathf.PingPong(phase, pulsePeriod) / pulsePeriod);
			pulseTransform.position = pos;
		}
	}

	private void OnTap(PPButtonBase button)
	{
		node.map.TapNode(node);
	}
}
