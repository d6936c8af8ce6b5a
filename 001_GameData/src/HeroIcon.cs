/*
 * Plays the particle effect while the player's NotifyHero flag is set, following changes through
 * NotifyHeroChanged from Start until OnDestroy.
 */
using UnityEngine;

public class HeroIcon : MonoBehaviour
{
	public ParticleReference		particle;

	void Start()
	{
		if (GameData.Save.Current.Player.NotifyHero)
			particle.Play();

		GameData.Save.Current.Player.NotifyHeroChanged += OnNotifyHeroChanged;
	}

	void OnDestroy()
	{
		GameData.Save.Current.Player.NotifyHeroChanged -= OnNotifyHeroChanged;
	}

	void OnNotifyHeroChanged(object sender, System.EventArgs e)
	{
		if (GameData.Save.Current.Player.NotifyHero)
			particle.Play();
		else
			particle.Stop();
	}
}
