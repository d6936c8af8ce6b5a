/*
 * Shows one promotional banner inside the cross-promo popup. Configure sets the banner's size, its
 * centered touch area and its opacity parent. Launch then starts LoadBanner, which acquires the
 * banner material and shows it. The material appears at once if it is already loaded; otherwise it
 * crossfades in over the loader. After that, LoadBanner enables the button, logs a show and
 * destroys the loader. OnDestroy releases the material.
 */
using System;
using System.Collections;
using RalteNex;
using UnityEngine;

public class CrossPromoBannerDisplay: MonoBehaviour
{
  [NonSerialized]
  public PPSprite dot;
  [NonSerialized]
  public bool logStats;
  [NonSerialized]
  public bool current;

  [SerializeField]
  private PPOpacityController _opacityController;
  [SerializeField]
  private PPBackground _bannerDisplay;
  [SerializeField]
  private PPSprite _loader;
  [SerializeField]
  private PPButton _button;

  private CrossPromoBanner _banner;
  private PPMaterial _bannerMaterial;
  
  public bool isTapped
  {
    get
    {
      return _button.fireAction;
    }
  }

  public CrossPromoBanner banner
  {
    get
    {
      return _banner;
    }
  }

  public void Configure(PPOpacityController opacityController, CrossPromoBanner banner, Vector2 size)
  {
    _opacityController.opacityController = opacityController;
    _banner = banner;
    _bannerDisplay.size = size;
    // The touch area is centered on the banner; a size of 200 by 100 gives a rect from (-100, -50)
    // that is 200 wide and 100 high.
    _button.TouchArea = new Rect(-size.x * 0.5f, -size.y * 0.5f, size.x, size.y);
  }

  public void Launch()
  {
    if (_banner != null)
    {
      StartCoroutine(LoadBanner());
    }
  }

  public void Log()
  {
    // A show is logged only when the banner is current, flagged for logging and actually
    // displayed.
    if (!current || !logStats || !_bannerDisplay.enabled)
    {
      return;
    }
    
    // Clearing the flag makes every later Log call on this display return early.
    logStats = false;
    StatisticsManager.current.LogBannerShow(GlobalSingletonBehaviour<CrossPromoManager>.current.version, _banner.id);
  }

  private IEnumerator LoadBanner()
  {
    // When the material is already loaded, the banner is shown at once without a fade.
    if (_banner.hasMaterial)
    {
      _bannerMaterial = _banner.AcquireMaterial(_loader.customShader);
      _bannerMaterial.RequireUnload();
      
      if (!_bannerMaterial.isLoading)
      {
        _bannerDisplay.material = _bannerMaterial.material;
        _bannerDisplay.opacity = 1;
        _bannerDisplay.enabled = true;
        _button.IsEnabled = true;
        Log();
        Destroy(_loader.gameObject);
        yield break;
      }
    }
    else
    {
      // Otherwise acquisition waits one frame; a null material ends the coroutine and leaves the
      // loader in place.
      yield return null;
      
      _bannerMaterial = _banner.AcquireMaterial(_loader.customShader);
      if (_bannerMaterial == null)
        yield break;
      _bannerMaterial.RequireUnload();
    }

    // Also reached when hasMaterial is true but the material is still loading.
    while (_bannerMaterial.isLoading)
    {
      yield return null;
    }

    _bannerDisplay.material = _bannerMaterial.material;
    _bannerDisplay.opacity = 0;
    _bannerDisplay.enabled = true;

    // A 0.5 s crossfade; at 0.25 s left, t is 0.5 and the loader and banner are both at half
    // opacity.
    float time = 0.5f;
    while (time > 0)
    {
      float t = time / 0.5f;
      _loader.opacity = t;
      _bannerDisplay.opacity = 1 - t;

      yield return null;
      time -= Time.deltaTime;
    }

    _button.IsEnabled = true;
    _bannerDisplay.opacity = 1;
    Log();
    Destroy(_loader.gameObject);
  }

  /// <summary>
  /// Releases the material acquired in LoadBanner when the display is destroyed.
  /// </summary>
  private void OnDestroy()
  {
    if (_bannerMaterial != null)
    {
      _bannerMaterial.Release();
      _bannerMaterial = null;
    }
  }
}
