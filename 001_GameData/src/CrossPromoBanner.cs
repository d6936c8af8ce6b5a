/*
 * Holds one cross-promotion banner parsed from a dictionary: an id, an image path, a URL list and
 * an app id. It chooses retina and iPad variants when they are present. It also acts as the
 * material factory for its image. It creates one shared material lazily and drops its reference
 * once that material is freed.
 */
using RalteNex;
using UnityEngine;

public class CrossPromoBanner : IPPMaterialFactory
{
    private PPMaterial _material;
    
    public string id { get; private set; }
    public string image { get; private set; }
    public string[] urls { get; private set; }
    public string appId { get; private set; }

    public CrossPromoBanner(ElementaryDictionary data)
    {
        this.id = data.String("id");
        // The retina image is tried first; if the device isn't retina or the key is absent, the
        // plain image key is used.
        if (PPGraphicsCore.current.isRetina)
            this.image = data.String("imageRetina");
        if (this.image == null)
            this.image = data.String("image");
        // On iPad devices the HD URL list and HD app id are tried first. The generic keys fill
        // whatever is still null.
        if (Application.platform == RuntimePlatform.IPhonePlayer && SystemInfo.deviceModel.StartsWith("iPad"))
        {
            ElementaryList urlsHD = data.List("urlsHD");
            if (urlsHD != null)
            {
                this.urls = new string[urlsHD.Count];
                for (int i = 0; i < urlsHD.Count; ++i)
                    this.urls[i] = urlsHD.String(i);
            }
            appId = data.String("appIdHD");
        }
        if (this.urls == null)
        {
            ElementaryList urls = data.List("urls");
            if (urls != null)
            {
                this.urls = new string[urls.Count];
                for (int i = 0; i < urls.Count; ++i)
                    this.urls[i] = urls.String(i);
            }
        }
        if (appId == null)
            this.appId = data.String("appId");
    }

    public bool hasMaterial
    {
        get { return this._material != null; }
    }
    
    public PPMaterial AcquireMaterial(Shader shader)
    {
        if (this._material == null)
        {
            // With no image path there is no material, and callers get null.
            if (string.IsNullOrEmpty(this.image))
                return null;
            this._material = new PPMaterial(this, (shader != null) ? shader : Shader.Find("RalteNex/Sprite"), image, PPTextureStorage.Cache);
        }
        // Every call returns Retain on the one cached material. FreeMaterial clears the cache only
        // when handed that same instance.
        return this._material.Retain();
    }

    void IPPMaterialFactory.FreeMaterial(PPMaterial material)
    {
        if (this._material == material)
            this._material = null;
    }
}
