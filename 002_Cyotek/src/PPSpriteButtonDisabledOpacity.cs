/*
 * Sets the linked opacity controller to enabledOpacity or disabledOpacity when a PPSpriteButton on
 * the same GameObject sends its Normal or Disabled state message.
 */
using System;
using UnityEngine;

public class PPSpriteButtonDisabledOpacity : MonoBehaviour
{
	public PPOpacityController opacityController;
    [Range(0,1)]
	public float disabledOpacity;
    [Range(0, 1)]
    public float enabledOpacity = 1f;

    void OnButtonStateNormal()
    {
        opacityController.opacity = enabledOpacity;
    }

    void OnButtonStateDisabled()
    {
        opacityController.opacity = disabledOpacity;
    }
}
