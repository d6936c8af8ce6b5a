/*
 * The progress of one animation played by a PPSprite: the events raised in the sprite's last update
 * and whether it has finished (reached its end, or was replaced or destroyed). The sprite holds one
 * reference while the animation is current; whoever else keeps the cookie Retains and Releases it,
 * and a cookie with no references left is reused for a later animation.
 */
using System.Collections.Generic;

public class PPSpriteAnimationCookie
{
	static Stack<PPSpriteAnimationCookie> _pool = new Stack<PPSpriteAnimationCookie>();

	int _refCount;
	internal float time;
	internal int frame;

	public bool isFinished { get; internal set; }

	public List<string> currentEvents { get; private set; }

	internal static PPSpriteAnimationCookie Acquire()
	{
		var cookie = _pool.Count > 0 ? _pool.Pop() : new PPSpriteAnimationCookie() { currentEvents = new List<string>(1) };
		cookie._refCount = 1;
		cookie.time = 0f;
		cookie.frame = 0;
		cookie.isFinished = false;
		cookie.currentEvents.Clear();
		return cookie;
	}

	public PPSpriteAnimationCookie Retain()
	{
		_refCount++;
		return this;
	}

	public void Release()
	{
		if (--_refCount == 0)
		{
			_pool.Push(this);
		}
	}
}
