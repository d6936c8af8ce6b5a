/*
 * Base class for modal popups. Awake adds a full-screen touch area, calls OnPreConfigure and
 * preloads the sprite bundle if needed. Start hides the popup and calls OnConfigure, then waits
 * for texture, sound and subclass loading before AppearCoroutine calls OnOpen and fades and scales
 * the popup in over a shared dimming fader. Close acts only once: it calls OnClose, removes the
 * fade and fades out. The popup then destroys itself unless an AnimationSequence owns it; in that
 * case ReleaseAnimationSequence destroys it.
 */
using RalteNex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Popup: MonoBehaviour, IAnimation
{
  const float FadeOpacity = 0.5f;

  /// <summary>
  /// Shared by all popups: one fader sits just behind the topmost popup that asked for a fade.
  /// </summary>
  static Transform _fadeTransform;
  static AnimatedFader _fade;

  [SerializeField]
  protected PPOpacityController opacityController;
  
  protected bool isReady;
  protected string _currentEvent;
  protected AnimationSequence animationSequence;
  bool _isDone;
  TouchLayerArea _touchLayerArea;
  bool _isAppearing;
  bool _requireTextureUnload;
  
  protected Popup()
    : base()
  {
  }

  void IAnimation.SetAnimationSequence(AnimationSequence animationSequence)
  {
    this.animationSequence = animationSequence;
  }

  void IAnimation.SetOwner(CreatureStack stack)
  {
  }

  void IAnimation.SetTarget(FieldTile tile)
  {
  }

  void IAnimation.ReleaseAnimationSequence(AnimationSequence animationSequence)
  {
    // When the popup is part of an animation sequence, destruction waits until the sequence
    // releases it.
    Destroy();
  }

  void IAnimation.Play()
  {
  }

  void IAnimation.Stop()
  {
  }

  public bool isVisible
  {
    get;
    protected set;
  }
  
  public PPTouchLayer touchLayer
  {
    get
    {
      return _touchLayerArea.Layer;
    }
  }

  /// <summary>
  /// Transforms of popups that asked for a fade, in order; the last one is the topmost.
  /// </summary>
  static List<Transform> _transforms = new List<Transform>(3);
  
  public static void AddFade(Transform t)
  {
    if (_fade == null)
    {
      // The fader is placed 0.01 further along z than the popup.
      _fade = AnimatedFader.Create(t.position.z + 0.01f);
      _fade.Show(FadeOpacity);
      _fadeTransform = _fade.transform;
    }
    else
    {
      _fadeTransform.position = new Vector3(0, 0, t.position.z + 0.01f);
    }

    _fade.gameObject.layer = t.gameObject.layer;
    _fade.UpdateCamera();

    // Drops entries whose objects have been destroyed before adding the new one.
    for (int i = _transforms.Count - 1; i >= 0; --i)
    {
      if (!_transforms[i])
      {
        _transforms.RemoveAt(i);
      }
    }
    
    _transforms.Add(t);
  }

  public static void RemoveFade(Transform t)
  {
    for (int i = _transforms.Count - 1; i >= 0; --i)
    {
      Transform trans = _transforms[i];
      if (trans == null || trans == t)
      {
        _transforms.RemoveAt(i);
      }
    }

    // When no popup needs the fade, the fader is hidden and dropped; the next AddFade creates a
    // new one.
    if (_transforms.Count == 0)
    {
      if (_fadeTransform != null)
      {
        _fade.Hide();
        _fade = null;
        _fadeTransform = null;
      }

      return;
    }

    // Otherwise the fader moves behind the popup that is now last in the list.
    Transform t2 = _transforms[_transforms.Count - 1];
    float z = t2.position.z + 0.01f;
    
    if (_fade == null)
    {
      _fade = AnimatedFader.Create(z);
      _fade.Show(FadeOpacity);
      _fadeTransform = _fade.transform;
    }
    else
    {
      _fadeTransform.position = new Vector3(0, 0, z);
    }

    _fade.gameObject.layer = t2.gameObject.layer;
    _fade.UpdateCamera();
  }

  protected virtual void Awake()
  {
    _touchLayerArea = gameObject.AddComponent<TouchLayerArea>();
    _touchLayerArea.FullScreen = true;
    
    OnPreConfigure();

    var sprite = GetComponent<PPSprite>();
    // Preloads only when no preload was requested yet, and records it so Destroy later asks for
    // the unload.
    if (sprite != null && sprite.spriteBundle != null && !sprite.spriteBundle.IsPreloadRequested())
    {
      sprite.spriteBundle.Preload();
      _requireTextureUnload = true;
    }
  }

  protected virtual IEnumerator Start()
  {
    if (opacityController != null)
    {
      // The popup stays invisible during configuration and loading.
      this.opacityController.opacity = 0;
    }
    
    OnConfigure();
    
    // check resource loading
    do
    {
      // Always waits at least one frame before checking.
      yield return null;
    } while (GlobalSingletonBehaviour<PPTextureManager>.current.isLoading ||
             GlobalSingletonBehaviour<PPSoundManager>.current.isLoading ||
             CheckResourceLoading());

    while (CheckLoading())
    {
      yield return null;
    }

    isReady = true;
    StartCoroutine("AppearCoroutine");
  }

  protected virtual bool CheckResourceLoading()
  {
    return false;
  }

  protected virtual bool CheckLoading()
  {
    return false;
  }

  protected virtual void OnDestroy()
  {
  }

  protected void Close(PPButtonBase button)
  {
    // Repeated taps or calls after the first are ignored.
    if (_isDone)
    {
      return;
    }

    isReady = false;
    _isDone = true;

    // Stops a running fade-in so it cannot fight the fade-out over opacity and scale.
    if (_isAppearing)
    {
      StopCoroutine("AppearCoroutine");
    }
    OnClose();
    isVisible = false;
    RemoveFade(transform);
    StartCoroutine("DisappearCoroutine");
  }

  protected virtual void OnPreConfigure()
  {
  }

  protected virtual void OnConfigure()
  {
  }

  protected virtual void OnOpen()
  {
  }

  protected virtual void OnAppear()
  {
  }

  protected virtual void OnClose()
  {
  }
  
  void Destroy()
  {
    var sprite = GetComponent<PPSprite>();
    if (_requireTextureUnload && sprite != null && sprite.spriteBundle != null)
    {
      sprite.spriteBundle.RequireUnload();
    }

    Destroy(this.gameObject);
  }

  IEnumerator AppearCoroutine()
  {
    _isAppearing = true;
    OnOpen();
    isVisible = true;

    opacityController.opacity = float.Epsilon;
    var tr = transform;
    tr.localScale = new Vector3(0.9f, 0.9f, 1);
    
    // Full cleanup before effect starts
    GC.Collect();
    int counter = 0;
    // Waits until Utilities.WaitFps returns false before the fade-in starts.
    do
    {
      yield return null;
    } while (Utilities.WaitFps(ref counter));
    
    AddFade(transform);
    // Starts at one frame's time, so the first frame already shows progress.
    float time = Time.deltaTime;
    while (time < 0.3f)
    {
      // Over 0.3 s the popup fades in and scales from 0.9 to 1; at t 0.5 the opacity is about 0.5.
      float t = time / 0.3f;

      opacityController.opacity = Mathf.Lerp(float.Epsilon, 1f, t);
      
      var f = Easings.easeInOutQuad(0.9f, 1, t);
      tr.localScale = new Vector3(f, f, 1);

      yield return null;
      time += Time.deltaTime;
    }

    tr.localScale = Vector3.one;
    opacityController.opacity = 1;
    _isAppearing = false;
    
    OnAppear();
  }
  
  IEnumerator DisappearCoroutine()
  {
    _isAppearing = true;
    
    var tr = transform;
    float time = 0;
    // Over 0.22 s the popup fades out and shrinks from 1 to 0.88.
    while (time < 0.22f)
    {
      float t = time / 0.22f;
      opacityController.opacity = Mathf.Lerp(1f, 0, t);
      var f = Easings.easeInOutQuad(1, 0.88f, t);
      tr.localScale = new Vector3(f, f, 1);

      yield return null;
      time += Time.deltaTime;
    }
    
    opacityController.opacity = 0f;
    _isAppearing = false;
    // With a sequence attached, destruction is left to ReleaseAnimationSequence.
    if (animationSequence == null)
    {
      Destroy();
    }
  }

  /// <summary>
  /// True from the first Close onward.
  /// </summary>
  public bool isFinished
  {
    get
    {
      return _isDone;
    }
  }

  public string currentEvent
  {
    get
    {
      return _currentEvent;
    }
  }
}
