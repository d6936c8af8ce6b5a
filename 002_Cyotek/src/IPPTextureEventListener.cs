/*
 * Told by PPTextureManager when a texture it requested has finished loading.
 */
using UnityEngine;

public interface IPPTextureEventListener
{
	void TextureUpdated(object handle, Texture texture);
}
