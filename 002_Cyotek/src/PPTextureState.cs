/*
 * State of a texture handle held by PPTextureManager.
 */
public enum PPTextureState
{
	Unknown,
	Loading,
	Loaded,
	Error
}
