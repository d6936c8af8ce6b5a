/*
 * Retain and Release on any IAnimation: a pooled one (SpriteAnimation, EnumeratorAnimation)
 * counts its holders; the others (AnimationBase, popups) live as long as their objects, so for
 * them both do nothing.
 */
using RalteNex;

public static class AnimationExtensions
{
	public static IAnimation Retain(this IAnimation animation)
	{
		var pooled = animation as IPooledObject;
		if (pooled != null)
			pooled.Retain();
		return animation;
	}

	public static void Release(this IAnimation animation)
	{
		var pooled = animation as IPooledObject;
		if (pooled != null)
			pooled.Release();
	}
}
