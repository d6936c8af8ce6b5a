/*
 * Builds and runs the cross-promo popup: a swipeable row of big banners, each with a page dot, and
 * a row of small banners. The Configure coroutine, started from OnConfigure, waits for
 * CrossPromoManager to finish loading and then builds both rows; meanwhile CheckLoading keeps the
 * base Popup from appearing. OnOpen marks the first big banner as current, launches every banner,
 * wires the slider callbacks and starts ProcessUI, which opens a banner's URLs when it is tapped.
 * Dragging moves the big-banner container, and FinishSlide snaps it to a neighboring banner and
 * moves the current dot. OnClose unhooks the close button and the slider and stops ProcessUI.
 */
using System.Collections;
using RalteNex;
using UnityEngine;

public class CrossPromoPopup: Popup
{
  [SerializeField]
  PPButtonBase _closeButton;
  [SerializeField]
  CrossPromoBannerDisplay _bigBannerPrototype;
  [SerializeField]
  Vector2 _bigBannerSize;
  [SerializeField]
  float _bigBannerSpacing;
  [SerializeField]
  Transform _bigBannerContainer;
  [SerializeField]
  PanelSlider _bigBannerSlider;
  [SerializeField]
  float _bigBannerSwitchOffset;
  
  [SerializeField]
  PPSprite _bigBannerDotPrototype;
  [SerializeField]
  float _bigBannerDotSpacing;
  [SerializeField]
  Transform _bigBannerDotContainer;
  [SerializeField]
  [PPSpriteProperty]
  string _bigBannerDotCurrentSprite;
  
  [SerializeField]
  int _smallBannerMaxCount;
  [SerializeField]
  CrossPromoBannerDisplay _smallBannerPrototype;
  [SerializeField]
  Vector2 _smallBannerSize;
  [SerializeField]
  float _smallBannerSpacing;
  [SerializeField]
  Transform _smallBannerContainer;

  bool _isLoading;
  CrossPromoBannerDisplay _currentBanner;
  CrossPromoBannerDisplay[] _bigBanners;
  /// <summary>
  /// -1 means there is no big banner; OnSliderStart then refuses to start a drag.
  /// </summary>
  int _currentBannerIndex = -1;
  CrossPromoBannerDisplay[] _smallBanners;

  PPTouchInfo _slideTouch;
  Vector3 _zeroPosition;
  Vector3 _sliderOrigin;
  
  public CrossPromoPopup()
    : base()
  {
  }

  protected override void OnConfigure()
  {
    // StartCoroutine runs Configure up to its first yield, so _isLoading is already true when
    // CheckLoading is first asked.
    StartCoroutine(Configure());
  }

  protected override bool CheckLoading()
  {
    return _isLoading;
  }

  protected override void OnOpen()
  {
    // The handler is added here, and OnClose clears it by assigning null.
    _closeButton.Tap += Close;
    
    GlobalSingletonBehaviour<CrossPromoManager>.current.Show();
    
    if (_bigBanners.Length > 0)
    {
      _currentBannerIndex = 0;
      _currentBanner = _bigBanners[0];
      _currentBanner.dot.Play(_bigBannerDotCurrentSprite);
      _currentBanner.current = true;
    }

    for (int i = 0; i < _bigBanners.Length; ++i)
    {
      _bigBanners[i].Launch();
    }

    // This is the container's rest position with banner 0 in place; FinishSlide computes every
    // snap target from it.
    _zeroPosition = _bigBannerContainer.position;
    _bigBannerSlider.onStart = OnSliderStart;
    _bigBannerSlider.onStop = OnSliderStop;
    _bigBannerSlider.onOffset = OnSliderOffset;
    _bigBannerSlider.enabled = true;

    for (int i = 0; i < _smallBanners.Length; ++i)
    {
      _smallBanners[i].Launch();
    }
    
    // Logs the popup opening with the first big banner's id, or an empty string when there is no
    // big banner.
    StatisticsManager.current.LogBannerOpen(GlobalSingletonBehaviour<CrossPromoManager>.current.version, _bigBanners.Length > 0 ? _bigBanners[0].banner.id : string.Empty);
    
    // Started by name so that OnClose can stop it with StopCoroutine("ProcessUI").
    StartCoroutine("ProcessUI");
  }

  protected override void OnClose()
  {
    _closeButton.Tap = null;
    _bigBannerSlider.enabled = false;
    
    StopCoroutine("ProcessUI");
  }

  IEnumerator ProcessUI()
  {
    while (true)
    {
      yield return null;
      
      if (_currentBanner != null && _currentBanner.isTapped)
      {
        StatisticsManager.current.LogBanner(_currentBanner.banner.id);
        string[] urls = _currentBanner.banner.urls;

        // Tries each URL in order and stops at the first non-empty one that OpenUrl reports as
        // opened; if none succeeds, nothing opens.
        for (int j = 0; j < urls.Length; ++j)
        {
          if (!string.IsNullOrEmpty(urls[j]) && PlatformUtilities.OpenUrl(urls[j]))
          {
            break;
          }
        }
      }

      for (int i = 0; i < _smallBanners.Length; ++i)
      {
        CrossPromoBannerDisplay b = _smallBanners[i];

        if (!b.isTapped)
        {
          continue;
        }

        StatisticsManager.current.LogBanner(b.banner.id);
        string[] urls = b.banner.urls;

        for (int j = 0; j < urls.Length; ++j)
        {
          if (!string.IsNullOrEmpty(urls[j]) && PlatformUtilities.OpenUrl(urls[j]))
          {
            break;
          }
        }
      }
    }
  }

  IEnumerator Configure()
  {
    _isLoading = true;

    CrossPromoManager promo = GlobalSingletonBehaviour<CrossPromoManager>.current;

    while (promo.isLoading)
    {
      yield return null;
    }
    
    ConfigureBigBanners(promo);
    ConfigureSmallBanners(promo);

    _isLoading = false;
  }

  void ConfigureBigBanners(CrossPromoManager promo)
  {
    Vector3 position = _bigBannerContainer.position;
    Vector3 dotPosition = _bigBannerDotContainer.position;
    // Centers the dots; for example, 3 banners with spacing 20 put the dots at -20, 0 and +20 from
    // the container.
    dotPosition.x -= 0.5f * _bigBannerDotSpacing * (promo.banners.Count - 1);
    
    _bigBanners = new CrossPromoBannerDisplay[promo.banners.Count];
    
    for (int i = 0; i < promo.banners.Count; ++i)
    {
      // Big banners are laid out left to right from the container position; the slider then moves
      // the whole container.
      CrossPromoBannerDisplay b = _bigBanners[i] = (CrossPromoBannerDisplay)Instantiate(_bigBannerPrototype, position, Quaternion.identity);
      b.transform.parent = _bigBannerContainer;
      b.Configure(opacityController, promo.banners[i], _bigBannerSize);
      // Only the first big banner gets logStats here, so a show is logged only for it; Log returns
      // early for the others.
      b.logStats = i == 0;
      b.gameObject.SetActive(true);
      position.x += _bigBannerSpacing;
      
      PPSprite d = (PPSprite)Instantiate(_bigBannerDotPrototype, dotPosition, Quaternion.identity);
      d.transform.parent = _bigBannerDotContainer;
      d.opacityController = opacityController;
      d.gameObject.SetActive(true);
      dotPosition.x += _bigBannerDotSpacing;

      b.dot = d;
    }
  }

  void ConfigureSmallBanners(CrossPromoManager promo)
  {
    Vector3 position = _smallBannerContainer.position;

    // When every small banner fits, all of them are shown in order, centered on the container.
    if (promo.smallBanners.Count <= _smallBannerMaxCount)
    {
      _smallBanners = new CrossPromoBannerDisplay[promo.smallBanners.Count];
      // Centering offset; for example, 3 banners with spacing 100 start 100 to the left of the
      // container.
      position.x -= (0.5f * (_smallBanners.Length - 1)) * _smallBannerSpacing;
      
      for (int i = 0; i < _smallBanners.Length; ++i)
      {
        _smallBanners[i] = (CrossPromoBannerDisplay)Instantiate(_smallBannerPrototype, position, Quaternion.identity);
        _smallBanners[i].Configure(opacityController, promo.smallBanners[i], _smallBannerSize);
        position.x += _smallBannerSpacing;
      }
    }
    else
    {
      // Otherwise _smallBannerMaxCount distinct banners are picked at random; c is a rank among
      // the banners not yet used, and count shrinks by one each round.
      _smallBanners = new CrossPromoBannerDisplay[_smallBannerMaxCount];
      position.x -= (0.5f * (_smallBanners.Length - 1)) * _smallBannerSpacing;
      int count = promo.smallBanners.Count;
      for (int i = 0; i < _smallBanners.Length; ++i)
      {
        // Example: with 5 banners and a maximum of 2, the first pick is one of 5; the second c is
        // in 0..3 and counts only the 4 unused banners.
        int c = Random.Range(0, count);
        --count;
        for (int j = 0; j < promo.smallBanners.Count; ++j)
        {
          CrossPromoBanner b = promo.smallBanners[j];
          
          bool used = false;
          // A linear scan over the displays placed so far, so a banner that is already chosen is
          // skipped and not counted.
          for (int jj = 0; jj < i; ++jj)
          {
            if (_smallBanners[jj].banner == b)
            {
              used = true;
              break;
            }
          }
          
          if (used)
          {
            continue;
          }
          
          if (c == 0)
          {
            _smallBanners[i] = (CrossPromoBannerDisplay)Instantiate(_smallBannerPrototype, position, Quaternion.identity);
            _smallBanners[i].Configure(opacityController, b, _smallBannerSize);
            position.x += _smallBannerSpacing;
            break;
          }
          --c;
        }
      }
    }
    
    // Parenting and activation happen after placement, for both branches.
    for (int i = 0; i < _smallBanners.Length; ++i)
    {
      _smallBanners[i].transform.parent = _smallBannerContainer;
      _smallBanners[i].gameObject.SetActive(true);
    }
  }

  bool OnSliderStart(PanelSlider slider)
  {
    // There are no big banners to slide between.
    if (_currentBannerIndex < 0)
    {
      return false;
    }

    // Drag offsets are applied relative to where the container was when the drag began.
    _sliderOrigin = _bigBannerContainer.position;

    return true;
  }

  void OnSliderStop(PanelSlider slider, float offset)
  {
    int target = _currentBannerIndex;
    
    // A drag left past the threshold (negative offset) moves to the next banner, and a drag right
    // moves to the previous one; anything else, or a drag past either end, snaps back to the
    // current banner.
    if (offset < -_bigBannerSwitchOffset && target + 1 < _bigBanners.Length)
    {
      target += 1;
    }
    else if (offset > _bigBannerSwitchOffset && target - 1 >= 0)
    {
      target -= 1;
    }

    StartCoroutine(FinishSlide(target));
  }

  IEnumerator FinishSlide(int target)
  {
    // The slider is disabled during the snap so a new drag cannot start, and it is re-enabled at
    // the end.
    _bigBannerSlider.enabled = false;

    // Banner i sits in the rest position when the container is shifted left by i times the spacing
    // from _zeroPosition.
    Vector3 targetPos = _zeroPosition - new Vector3(target * _bigBannerSpacing, 0, 0);
    Vector3 pos = _bigBannerContainer.position;

    // The duration scales with distance at 500 units per second; 250 units takes 0.5 s, and zero
    // distance skips the loop.
    float maxTime = Mathf.Abs(pos.x - targetPos.x) / 500;
    float time = 0;
    while (time < maxTime)
    {
      _bigBannerContainer.position = Vector3.Lerp(pos, targetPos, Easings.easeOutSine(0, 1, time / maxTime));

      yield return null;
      time += Time.deltaTime;
    }

    _bigBannerContainer.position = targetPos;

    // The previous dot goes back to its start sprite before the current banner changes.
    _currentBanner.dot.Play(_currentBanner.dot.startSprite);
    _currentBanner.current = false;
    _currentBannerIndex = target;
    _currentBanner = _bigBanners[target];
    _currentBanner.dot.Play(_bigBannerDotCurrentSprite);
    _currentBanner.current = true;
    _currentBanner.Log();
    
    _bigBannerSlider.enabled = true;
  }

  void OnSliderOffset(PanelSlider slider, float offset)
  {
    // The container follows the drag horizontally only.
    _bigBannerContainer.position = _sliderOrigin + new Vector3(offset, 0, 0);
  }
}
