/*
 * Toggles the listed objects on and off with each tap of the PPButton on this object, hiding them
 * at start when disabled is set.
 */
using UnityEngine;

public class Disabler : MonoBehaviour
{
	public GameObject[] disables;
	public bool disabled = false;

	void Start()
	{
		if (disabled)
		{
			foreach (var d in disables)
				d.SetActive(false);
		}

		this.GetComponent<PPButton>().Tap = OnTap;
	}

	void OnTap(PPButtonBase button)
	{
		disabled = !disabled;

		foreach (var d in disables)
			d.SetActive(!disabled);
	}
}
