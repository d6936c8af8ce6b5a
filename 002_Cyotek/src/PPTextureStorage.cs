/*
 * Where PPTextureManager finds a texture: StreamingAsset files and WWW URLs load in the background,
 * the others come from the engine's resource loader.
 */
public enum PPTextureStorage
{
	Resource,
	StreamingAsset,
	WWW,
	Cache,
	AppImages
}
