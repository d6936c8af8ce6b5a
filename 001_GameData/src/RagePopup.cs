/*
 * A popup whose spells, maxRage and currentRage are set before configuration. OnConfigure fills
 * the containers in order, one slot per non-null spell, and puts a locked sprite in each container
 * left over. A spell tap sets selectedSpell and closes through select. The close button closes
 * through close. A help tap shows an info popup and blocks taps until it is gone. During a
 * tutorial, closing waits for the tutorial phase, which may cancel it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using RalteNex;


public class RagePopup : Popup {

[SerializeField] RagePopupSpell _spellPrototype;
[SerializeField] PPSprite _spellLockedPrototype;
[SerializeField] InfoPopup _infoPopupPrototype;
[SerializeField] PPButtonBase _closeButton;
[SerializeField] Transform[] _spellContainers;
[SerializeField] TextMesh _rageValue;
List<RagePopupSpell> _spellSlots;

public Action<RagePopup> close;
public Action<RagePopup> select;

public Spell[] spells { get; set; }
public int maxRage { get; set; }
public int currentRage { get; set; }
public Spell selectedSpell { get; set; }

/// <summary>
/// Only non-null spells advance the slot index, matching how OnConfigure assigns containers. Spells
/// are matched by className. The result is false when the spell is absent or falls past the last
/// container.
/// </summary>
public bool GetSpellPosition(Spell spell, out Vector3 pos) {
	int slot = 0;
	for (int i = 0; i < spells.Length; i++) {
		if (spells[i] != null && spells[i].className == spell.className) {
			pos = _spellContainers[slot].position;
			pos.y -= 50f;
			return true;
		}
		if (spells[i] != null) {
			slot ++;
			if (slot >= _spellContainers.Length) break;
		}
	}
	pos = Vector3.zero;
	return false;
}

protected override void OnConfigure() {
	_closeButton.Tap = OnButtonCloseTap;

	_rageValue.text = string.Format("{0} {1} <color=#7a5031>(max {2})</color>", Localization.GetMessage("Rage.Rage"), currentRage.ToString(), maxRage.ToString());

	_spellSlots = new List<RagePopupSpell>(spells.Length);
	for (int i = 0; i < spells.Length; i++) {
		if (spells[i] == null) continue;

		// Spells beyond the number of containers get no slot.
		if (_spellSlots.Count >= _spellContainers.Length) break;

		RagePopupSpell slot = (RagePopupSpell)Instantiate(_spellPrototype, _spellContainers[_spellSlots.Count].position, Quaternion.identity);
		slot.transform.parent = _spellContainers[_spellSlots.Count];
		slot.opacityController.opacityController = opacityController;
		slot.opacityController.Start();
		_spellSlots.Add(slot);

		slot.SetSpell(spells[i]);
		// Each spell is bound to the current player before UpdateState.
		spells[i].SetPlayer(SingletonBehaviour<BattleScene>.current.currentPlayer);
		spells[i].UpdateState();

		// The button checks only the rage cost, and OnSpellTap also requires IsAvailable.
		slot.button.IsEnabled = spells[i].rageCost <= currentRage;
		slot.button.Tap = OnSpellTap;
		slot.helpButton.Tap = OnSpellHelpTap;
	}

	for (int i = _spellSlots.Count; i < _spellContainers.Length; i++) {
		PPSprite sprite = (PPSprite)Instantiate(_spellLockedPrototype, _spellContainers[i].position, Quaternion.identity);
		sprite.transform.parent = _spellContainers[i];
		sprite.opacityController = opacityController;
	}
}

void OnButtonCloseTap(PPButtonBase button) {
	// isReady is false while closing or while an info popup is open, so taps are ignored then.
	if (!isReady) return;
	DoClose(close);
}

void OnSpellTap(PPButtonBase button) {
	if (!isReady) return;
	RagePopupSpell component = (RagePopupSpell)button.ComponentReference;
	Spell spell = component.spell;
	if (spell == null || !spell.IsAvailable()) return;
	selectedSpell = spell;
	DoClose(select);
}

void OnSpellHelpTap(PPButtonBase button) {
	if (!isReady) return;
	RagePopupSpell component = (RagePopupSpell)button.ComponentReference;
	Spell spell = component.spell;
	if (spell == null) return;
	StartCoroutine("ShowSpellInfo", spell);
}

IEnumerator ShowSpellInfo(Spell spell) {
	if (spell == null) yield break;

	// Taps stay blocked until the info popup object is destroyed.
	isReady = false;

	Vector3 pos = transform.position;
	pos.z -= 5f;
	InfoPopup popup = SingletonBehaviour<BattleScene>.current.ShowInfo(spell.title, spell.description, spell.iconSpriteBundle, spell.iconSprite);
	popup.transform.position = pos;
	while (popup) yield return null;

	isReady = true;
}

/// <summary>
/// isReady is cleared first, so no second tap can start another close.
/// </summary>
void DoClose(Action<RagePopup> callback) {
	isReady = false;

	var scene = SingletonBehaviour<BattleScene>.current;
	if (scene.tutorial != null) {
		StartCoroutine(CloseTutorial(scene, callback));
	} else {
		if (callback != null) {
			callback(this);
			callback = null;
		}
		Close(null);
	}
}

/// <summary>
/// Waits while the RagePopupEnd phase is still processing. If the tutorial set skipPhase, the popup
/// stays open, accepts taps again and clears selectedSpell instead of calling back.
/// </summary>
IEnumerator CloseTutorial(BattleScene scene, Action<RagePopup> callback) {
	scene.skipPhase = false;
	while (scene.tutorial.ProcessPhase(scene, BattleTutorialPhase.RagePopupEnd)) yield return null;

	if (scene.skipPhase) {
		isReady = true;
		selectedSpell = null;
		yield break;
	}

	if (callback != null) {
		callback(this);
		callback = null;
	}
	Close(null);
}

/// <summary>
/// Both callbacks are dropped so the destroyed popup keeps no listeners.
/// </summary>
protected override void OnDestroy() {
	close = null;
	select = null;

	base.OnDestroy();
}

}
