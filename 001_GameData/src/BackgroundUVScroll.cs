/*
 * Scrolls a background's texture offset each frame by speed times frame time, wrapping both axes
 * into 0..1 before refreshing its UVs.
 */
using UnityEngine;

public class BackgroundUVScroll : MonoBehaviour
{
    public PPBackgroundArea background;
    public Vector2 speed;

    private void Update()
    {
        background.uvArea.x = Mathf.Repeat(background.uvArea.x + Time.deltaTime * speed.x, 1f);
        background.uvArea.y = Mathf.Repeat(background.uvArea.y + Time.deltaTime * speed.y, 1f);
        background.UpdateUV();
    }
}
