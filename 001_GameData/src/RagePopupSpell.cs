/*
 * One spell slot of the rage popup. SetSpell stores the spell and shows its title wrapped at 10,
 * its rage cost and its icon.
 */
using UnityEngine;
using RalteNex;


public class RagePopupSpell : MonoBehaviour {

public PPOpacityController opacityController;
public TextMesh title;
public TextMesh cost;
public PPSprite icon;
public PPButtonBase button;
public PPButtonBase helpButton;
public Spell spell;

public void SetSpell(Spell spell) {
	this.spell = spell;
	title.text = PPText.Wrap(spell.title, 10);
	cost.text = spell.rageCost.ToString();
	icon.ChangeBundle(spell.iconSpriteBundle);
	icon.Play(spell.iconSprite);
}

}
