/*
 * A set of named sprites and animations drawn from one texture. Each listed animation has its frame
 * count, fps, looping flag, area (in sprite units about the pivot) and events raised on reaching a
 * frame; a name not listed still plays, as one blank frame at the bundle's fps. Preload holds the
 * texture's material so it loads before it is shown; RequireUnload lets it go and has the texture
 * unloaded once nothing else uses it.
 */
using System;
using UnityEngine;

namespace RalteNex
{
	public class PPSpriteBundle : ScriptableObject
	{
		[Serializable]
		public class Animation
		{
			public string name;
			public int frames = 1;
			public float fps;
			public bool loop;
			public Rect area;
			public Event[] events;
		}

		[Serializable]
		public class Event
		{
			public int frame;
			public string name;
		}

		/// <summary>
		/// The sprite sheet; blank art has none.
		/// </summary>
		public PPTextureBundle texture;

		public float fps = 12f;

		public Animation[] animations;

		[NonSerialized]
		private PPMaterial _preload;

		[NonSerialized]
		private bool _preloadRequested;

		public bool HasSprite(string name)
		{
			return !string.IsNullOrEmpty(name);
		}

		/// <summary>
		/// The named animation, or a one-frame blank one at the bundle's fps for a name not listed.
		/// </summary>
		public Animation GetAnimation(string name)
		{
			if (animations != null)
			{
				for (int i = 0; i < animations.Length; i++)
				{
					if (animations[i].name == name)
					{
						return animations[i];
					}
				}
			}
			return new Animation() { name = name, fps = fps };
		}

		public PPMaterial AcquireMaterial()
		{
			return texture != null ? texture.AcquireMaterial() : null;
		}

		public void Preload()
		{
			if (!_preloadRequested)
			{
				_preloadRequested = true;
				_preload = AcquireMaterial();
			}
		}

		public bool IsPreloadRequested()
		{
			return _preloadRequested;
		}

		public void RequireUnload()
		{
			_preloadRequested = false;
			if (_preload != null)
			{
				_preload.RequireUnload();
				_preload.Release();
				_preload = null;
			}
		}
	}
}
