/*
 * A material over one texture requested from PPTextureManager, shared by reference count: it starts
 * with one reference, Retain adds one, and the Release that takes the count to 0 releases the
 * texture, destroys the material and tells the factory that made it.
 */
using UnityEngine;

public class PPMaterial : IPPTextureEventListener
{
	private IPPMaterialFactory _factory;
	private object _handle;
	private int _refCount = 1;

	public PPMaterial(IPPMaterialFactory factory, Shader shader, string path, PPTextureStorage storage)
	{
		_factory = factory;
		material = new Material(shader);
		material.mainTexture = GlobalSingletonBehaviour<PPTextureManager>.current.RequestTexture(path, storage, this, out _handle);
		AutoSingletonBehaviour<PPGraphicsCore>.current.CorrectMaterialTextureOffset(material, "_MainTex");
	}

	public Material material { get; private set; }

	/// <summary>
	/// True while the texture is still on its way (streamed or downloaded).
	/// </summary>
	public bool isLoading
	{
		get { return GlobalSingletonBehaviour<PPTextureManager>.current.GetTextureState(_handle) == PPTextureState.Loading; }
	}

	public PPMaterial Retain()
	{
		_refCount++;
		return this;
	}

	public void Release()
	{
		if (--_refCount > 0 || material == null)
		{
			return;
		}
		GlobalSingletonBehaviour<PPTextureManager>.current.ReleaseTexture(_handle, false, this);
		Object.Destroy(material);
		material = null;
		_handle = null;
		_factory.FreeMaterial(this);
	}

	/// <summary>
	/// The texture is unloaded as soon as its last reference goes, not at the next batch unload.
	/// </summary>
	public void RequireUnload()
	{
		GlobalSingletonBehaviour<PPTextureManager>.current.RequireTextureUnload(_handle);
	}

	void IPPTextureEventListener.TextureUpdated(object handle, Texture texture)
	{
		if (material != null)
		{
			material.mainTexture = texture;
		}
	}
}
