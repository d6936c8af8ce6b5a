using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using UnityEngine;

/// <summary>
/// A texture manager for tracking loaded textures.
/// </summary>
public class PPTextureManager : GlobalSingletonBehaviour<PPTextureManager>
{
	private class TextureResource
	{
		public int pathHash;
		public string path;
		public int refCount;
		public PPTextureState state;
		public WWW loader;
		public Texture texture;
		public List<IPPTextureEventListener> listeners = new List<IPPTextureEventListener>(2);
		public PPTextureStorage storage;
		public int batch;
		public bool requiresUnload;
	}
	
	/// <summary>
	/// The path to Unity's StreamingAssets folder.
	/// </summary>
	[System.NonSerialized]
	private string _streamingTexturesPath = null;
	
	/// <summary>
	/// A dummy texture that can be used to represent a generated texture with no data loaded.
	/// </summary>
	[System.NonSerialized]
	private Texture2D _dummyTexture;

	/// <summary>
	/// An index describing which texture batch (the number of times IncrementBatch has been
	/// called at the time of the texture's last use) a texture was last used in.
	/// </summary>
	[System.NonSerialized]
	private int _batch = 0;

	/// <summary>
	/// MD5 object used for hashing. Cached to improve performance.
	/// </summary>
	[System.NonSerialized]
	private MD5 _md5;

	/// <summary>
	/// StringBuilder object used for constructing hashes. Cached to improve performance.
	/// </summary>
	[System.NonSerialized]
	private StringBuilder _hashString;

	/// <summary>
	/// Text encoder. Cached to improve performance.
	/// </summary>
	[System.NonSerialized]
	private Encoding _utf8;

	/// <summary>
	/// Indicates whether the texture manager is in the process of quitting a session.
	/// </summary>
	[System.NonSerialized]
	private bool _forceUnload = false;

	/// <summary>
	/// Used to track whether or not textures are still being loaded.
	/// </summary>
	[System.NonSerialized]
	private bool _isLoading = false;
	
	/// <summary>
	/// List of textures that are being loaded (if any) for the next iteration of the texture
	/// loading routine.
	/// </summary>
	[System.NonSerialized]
	private List<TextureResource> _loading = new List<TextureResource>();

	/// <summary>
	/// A list of currently loaded textures.
	/// </summary>
	[System.NonSerialized]
	private List<TextureResource> _textures = new List<TextureResource>();

	/// <summary>
	/// The number of textures currently loaded.
	/// </summary>
	public int loadedTextures
	{
		get { return _textures.Count; }
	}

	/// <summary>
	/// Gets a value indicating whether or not this texture manager is currently loading
	/// </summary>
	public bool isLoading
	{
		get { return _isLoading; }
	}
	
	/// <summary>
	/// Gets a dummy texture filled with the color black. Used to indicate textures that have no
	/// data to display.
	/// </summary>
	public Texture2D dummyTexture
	{
		get
		{
			if (_dummyTexture != null)
			{
				return _dummyTexture;
			}
			_dummyTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			_dummyTexture.SetPixel(0, 0, Color.black);
			_dummyTexture.Apply(false, true);
			return _dummyTexture;
		}
	}

	/// <summary>
	/// Increments the batch id for that textures loaded, used, and released during the current
	/// session. This value is tracked the last time a texture is used and is used in UnloadUnusedTextures.
	/// </summary>
	public void IncrementBatch()
	{
		_batch++;
	}

	private string streamingTexturesPath
	{
		get
		{
			if (_streamingTexturesPath != null)
			{
				return _streamingTexturesPath;
			}

			// Grab the path to Unity's StreamingAssets folder, then standardize it so it always
			// uses forward slashs and always ends in a forward slash. This folder contains textures
			// on some platforms.
			_streamingTexturesPath = Application.streamingAssetsPath;
			_streamingTexturesPath = _streamingTexturesPath.Replace('\\', '/');
			_streamingTexturesPath += _streamingTexturesPath[_streamingTexturesPath.Length - 1] != '/' ? "/" : null;

			return _streamingTexturesPath;
		}
	}
	
	/// <summary>
	/// Dumps a list of currently loaded textures to Unity's console. Used primarily for debugging
	/// purposes.
	/// </summary>
	public void DumpTextures()
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < _textures.Count; i++)
		{
			sb.AppendLine(_textures[i].path);
		}
		Debug.Log(sb.ToString());
		sb.Length = 0;
	}

	/// <summary>
	/// Initializes our md5/hash string/string encoding objects.
	/// </summary>
	public override void DoAwake()
	{
		_md5 = MD5.Create();
		_hashString = new StringBuilder(8);
		_utf8 = new UTF8Encoding(false);
	}

	/// <summary>
	/// Unloads unused textures and our dummy texture.
	/// </summary>
	public override void DoDestroy()
	{
		// Clear out old textures if there are any. 
		UnloadUnusedTextures();
		_forceUnload = true;
		// We have to treat the dummy texture specially, because it's required.
		if (_dummyTexture != null)
		{
			DestroyImmediate(_dummyTexture);
			_dummyTexture = null;
		}
		_md5.Clear();
	}

	/// <summary>
	/// Texture load coroutine. Runs while any textures are being loaded and transforms the loaded
	/// textures where appropriate.
	/// </summary>
	/// <remarks>
	/// Note: yes the code's ugly, but it seemed more efficient to run it all through one sequence
	/// than through two separate mechanisms working together. Further analysis may be warranted
	/// to determine which method is preferred.
	/// </remarks>
	IEnumerator Load()
	{
		_isLoading = true;
		while (_loading.Count > 0)
		{
			yield return null;
			TextureResource tex = null;
			for (int i = 0; i < _loading.Count; i++)
			{
				TextureResource t = _loading[i];
				if (t.loader == null)
				{
					// If no loader is present, assume the texture is an encoded image file that must be
					// directly deciphered.
					byte[] pathBytes = _utf8.GetBytes(t.path);
					byte[] hash = _md5.ComputeHash(pathBytes);
					for (int j = 0; j < 4; j++)
					{
						_hashString.Append(hash[j].ToString("x2"));
					}
					byte[] data;
					try
					{
						data = File.ReadAllBytes(streamingTexturesPath + _hashString.ToString() + ".dat");
					}
					catch (System.Exception)
					{
						// A missing or unreadable file fails the texture, as a loader error does.
						_hashString.Length = 0;
						t.state = PPTextureState.Error;
						_loading.RemoveAt(i);
						break;
					}
					for (int j = 0; j < data.Length; j++)
					{
						data[j] ^= hash[j % hash.Length];
					}
					_hashString.Length = 0;
					((Texture2D)t.texture).LoadImage(data);
					data = null;
					System.GC.Collect();
					tex = t;
					t.state = PPTextureState.Loaded;
					_loading.RemoveAt(i);
					break;
				}
				if (t.loader.isDone)
				{
					if (t.loader.error != null)
					{
						t.state = PPTextureState.Error;
					}
					else
					{
						t.loader.LoadImageIntoTexture((Texture2D)t.texture);
						tex = t;
						t.state = PPTextureState.Loaded;
					}
					t.loader.Dispose();
					t.loader = null;
					_loading.RemoveAt(i);
					break;
				}
			}
			
			// If a texture was loaded, update all its references.
			if (tex != null)
			{
				for (int i = tex.listeners.Count - 1; i >= 0; i--)
				{
					if (tex.listeners[i] == null)
					{
						tex.listeners.RemoveAt(i);
						continue;
					}
					tex.listeners[i].TextureUpdated(tex, tex.texture);
				}
			}
			tex = null;
		}
		_isLoading = false;
	}

	/// <summary>
	/// Gets the state of the given texture handle.
	/// </summary>
	/// <returns>
	/// The state of the texture, as described by the PPTextureState enumeration.
	/// </returns>
	/// <param name='handle'>
	/// The handle to check.
	/// </param>
	public PPTextureState GetTextureState(object handle)
	{
		if (handle == null)
		{
			return PPTextureState.Unknown;
		}

		return ((TextureResource)handle).state;
	}

	/// <summary>
	/// Ensures the specified texture is loaded.
	/// </summary>
	/// <remarks>
	/// As the name implies, this ensures the specified texture is loaded, without increasing its
	/// reference count. Textures loaded via EnsureTexture can potentially be unloaded at any time
	/// by calls to UnloadUnusedTextures().
	/// </remarks>
	/// <returns>
	/// True if the texture was actually loaded rather than simply referenced.
	/// </returns>
	/// <param name='path'>
	/// The path to the texture.
	/// </param>
	/// <param name='storage'>
	/// The texture's storage location (Resource, Video Memory or StreamingAssets).
	/// </param>
	public bool EnsureTexture(string path, PPTextureStorage storage)
	{
		TextureResource t = LoadTextureInternal(path, storage, false, null);
		return t != null && t.loader == null;
	}
	
	/// <summary>
	/// Requests the given texture be loaded. The texture's reference count is increased and the
	/// returned texture is a valid instance of that texture that may not yet be loaded at the time
	/// it's returned.
	/// </summary>
	/// <returns>
	/// The loaded texture.
	/// </returns>
	/// <param name='path'>
	/// The path to the texture.
	/// </param>
	/// <param name='storage'>
	/// The texture's storage location (Resource, Video Memory or StreamingAssets).
	/// </param>
	public Texture RequestTexture(string path, PPTextureStorage storage, IPPTextureEventListener listener)
	{
		TextureResource t = LoadTextureInternal(path, storage, true, listener);
		return t.texture;
	}
	
	/// <summary>
	/// Requests the given texture be loaded. The texture's reference count is increased and the
	/// returned texture is a valid instance of that texture that may not yet be loaded at the time
	/// it's returned. A handle to the loaded texture is returned in "handle".
	/// </summary>
	/// <returns>
	/// The loaded texture.
	/// </returns>
	/// <param name='path'>
	/// The path to the texture.
	/// </param>
	/// <param name='storage'>
	/// The texture's storage location (Resource, Video Memory or StreamingAssets).
	/// </param>
	/// <param name="handle">
	/// An opaque handle that can be passed around to query a texture's current state or release the
	/// texture in the future.
	/// </param>
	public Texture RequestTexture(string path, PPTextureStorage storage, IPPTextureEventListener listener, out object handle)
	{
		TextureResource t = LoadTextureInternal(path, storage, true, listener);
		handle = t;
		return t.texture;
	}

	/// <summary>
	/// Determines whether a texture has been requested.
	/// </summary>
	/// <returns><c>true</c> if this instance is requested; otherwise, <c>false</c>.</returns>
	/// <param name="path">The path to the texture.</param>
	public bool IsRequested(string path)
	{
		TextureResource t = null;
		int pathHash = path.GetHashCode();
		for (int i = _textures.Count - 1; i >= 0; i--)
		{
			TextureResource item = _textures[i];
			if (item.pathHash == pathHash && item.path == path)
			{
				t = item;
				break;
			}
		}
		return t != null;
	}

	private TextureResource LoadTextureInternal(string path, PPTextureStorage storage, bool incrementReference, IPPTextureEventListener listener)
	{
		TextureResource t = null;
		int pathHash = path.GetHashCode();
		for (int i = _textures.Count - 1; i >= 0; i--)
		{
			TextureResource item = _textures[i];
			if (item.pathHash == pathHash && item.path == path)
			{
				t = item;
				break;
			}
		}
		if (t == null)
		{
			t = new TextureResource()
			{
				pathHash = pathHash,
				path = path,
			};
			_textures.Add(t);
		}
		if (incrementReference)
		{
			t.refCount++;
		}
		t.batch = _batch;
		if (listener != null && !t.listeners.Contains(listener))
		{
			t.listeners.Add(listener);
		}
		if (t.texture != null)
		{
			// Already loaded.
			return t;
		}
		if (storage == PPTextureStorage.StreamingAsset || storage == PPTextureStorage.WWW)
		{
			if (storage == PPTextureStorage.StreamingAsset)
			{
				// No loader: the load coroutine deciphers the encoded file directly.
			}
			else
			{
				t.loader = new WWW(path);
			}

			// Set up a blank texture until the real one's loaded.
			t.texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			t.texture.filterMode = FilterMode.Bilinear;
			((Texture2D)t.texture).SetPixel(0, 0, Color.black);
			((Texture2D)t.texture).Apply(true, true);
			t.state = PPTextureState.Loading;

			// Register a load request. Start the loader if one isn't running.
			_loading.Add(t);
			if (!_isLoading)
			{
				StartCoroutine(Load());
			}
		}
		else
		{
			// Use Unity's resource loader to load an asset.
			t.texture = (Texture)Resources.Load(path, typeof(Texture));
			t.state = t.texture != null ? PPTextureState.Loaded : PPTextureState.Error;
		}

		t.storage = storage;
		if (t.texture != null)
			t.texture.name = path;
		return t;
	}

	/// <summary>
	/// Releases a texture. If immediate is specified or the texture is forcibly expunged
	/// (usually from a call to UnloadUnusedTextures), the texture is destroyed via Unity's
	/// Resources.UnloadAsset function (or a surrogate). Textures are only ever destroyed if their
	/// reference counts fall to or below 0.
	/// </summary>
	/// <param name='path'>
	/// The path to the texture to free (as previously specified to a Request operation).
	/// </param>
	/// <param name='immediately'>
	/// If set to <c>true</c>, the texture is destroyed immediately.
	/// </param>
	public void ReleaseTexture(string path, bool immediately, IPPTextureEventListener listener)
	{
		immediately = immediately || _forceUnload;
		int pathHash = path.GetHashCode();
		for (int i = _textures.Count - 1; i >= 0; i--)
		{
			TextureResource t = _textures[i];
			if (t.pathHash == pathHash && t.path == path)
			{
				t.refCount--;
				for (int j = t.listeners.Count - 1; j >= 0; j--)
				{
					if (t.listeners[j] == null || t.listeners[j] == listener)
					{
						t.listeners.RemoveAt(j);
					}
				}
				if ((immediately || t.requiresUnload) && t.refCount <= 0)
				{
					UnloadTexture(t);
					_textures.RemoveAt(i);
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Releases a texture. If immediate is specified or the texture is forcibly expunged
	/// (usually from a call to UnloadUnusedTextures), the texture is destroyed via Unity's
	/// Resources.UnloadAsset function (or a surrogate). Textures are only ever destroyed if their
	/// reference counts fall to or below 0.
	/// </summary>
	/// <param name='handle'>
	/// A valid texture handle, as returned by the parameterized RequestTexture function.
	/// </param>
	/// <param name='immediately'>
	/// If set to <c>true</c>, the texture is destroyed immediately.
	/// </param>
	public void ReleaseTexture(object handle, bool immediately, IPPTextureEventListener listener)
	{
		immediately = immediately || _forceUnload;
		
		TextureResource t = handle as TextureResource;
		if (t == null)
		{
			return;
		}

		immediately = immediately || t.requiresUnload;

		for (int i = _textures.Count - 1; i >= 0; i--)
		{
			TextureResource item = _textures[i];
			if (item == t)
			{
				item.refCount--;
				for (int j = item.listeners.Count - 1; j >= 0; j--)
				{
					if (item.listeners[j] == null || item.listeners[j] == listener)
					{
						item.listeners.RemoveAt(j);
					}
				}
				if (immediately && item.refCount <= 0)
				{
					UnloadTexture(item);
					_textures.RemoveAt(i);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Requires a texture be immediately unloaded when its reference count reaches 0 (regardless
	/// of the immediate or forced state). This method is useful in cases where a shared texture
	/// atlas should no longer be in memory, but cannot be freed immediately.
	/// </summary>
	/// <param name="handle">A texture handle, as returned by the parameterized RequestTexture
	/// function.</param>
	public void RequireTextureUnload(object handle)
	{
		if (handle == null)
		{
			return;
		}
		((TextureResource)handle).requiresUnload = true;
	}
	
	/// <summary>
	/// Requires a texture be immediately unloaded when its reference count reaches 0 (regardless
	/// of the immediate or forced state). This method is useful in cases where a shared texture
	/// atlas should no longer be in memory, but cannot be freed immediately.
	/// </summary>
	/// <param name="path">The path to the texture (as previously specified to a Request
	/// operation).
	/// </param>
	public void RequireTextureUnload(string path)
	{
		if (string.IsNullOrEmpty(path))
		{
			return;
		}
		int pathHash = path.GetHashCode();
		for (int i = _textures.Count - 1; i >= 0; i--)
		{
			TextureResource item = _textures[i];
			if (item.pathHash == pathHash && item.path == path)
			{
				if (item.refCount > 0)
				{
					item.requiresUnload = true;
				}
				else
				{
					UnloadTexture(item);
					_textures.RemoveAt(i);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Indiscriminately releases all textures not used during the current batch (generally
	/// corresponding to a single session) and whose reference counts are 0 or lower. Use this
	/// function to clear memory on a memory warning or on scene transitions.
	/// </summary>
	public void UnloadUnusedTextures()
	{
		for (int i = _textures.Count - 1; i >= 0; i--)
		{
			if (_textures[i].refCount <= 0 && _textures[i].batch < _batch)
			{
				UnloadTexture(_textures[i]);
				_textures.RemoveAt(i);
			}
		}
	}
	
	private void UnloadTexture(TextureResource t)
	{
		if (t.storage == PPTextureStorage.StreamingAsset || t.storage == PPTextureStorage.WWW)
		{
			Destroy(t.texture);
		}
		else if (t.storage == PPTextureStorage.Resource)
		{
			Resources.UnloadAsset(t.texture);
		}
		t.listeners.Clear();
		if (t.loader != null)
		{
			t.loader.Dispose();
			t.loader = null;
		}
		_loading.Remove(t);
	}
}
