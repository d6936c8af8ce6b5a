/*
 * Base class for an event on a world map node. Its enabled flag is saved under the owning node's
 * "events" entry, keyed by the event's GameObject name. SetActive shows or hides it through a
 * single opacity controller. On Awake, when no visuals controller is assigned, it gathers unlinked
 * child sprites, particle references and opacity controllers under one controller, reusing the
 * object's own or adding a WorldMapOpacityController. The default Fire, ProcessNotification and
 * hero hooks do nothing or return null, for subclasses to override.
 */
using System.Collections;
using UnityEngine;
using RalteNex;

public class NodeEvent : MonoBehaviour
{
    public bool isBlocking = false;
    public bool isPassable = false;

    public bool startEnabled = true;

    public bool isEnabled
    {
        get { return config.Bool("enabled", startEnabled); }
        set { configW["enabled"] = value; }
    }

    public bool isVisible { get; private set; }

    public PPOpacityController visuals;
    public bool visibleWhenNotActive = false;
    public bool invertVisibility = false;

    public ElementaryDictionary configW
    {
        get
        {
            // node must already be set, which Node.Awake does, before the first write.
            return
                _config
                ?? (_config = node.configW.DictionaryW("events").DictionaryW(name));
        }
    }
    private ElementaryDictionary _config;

    public ElementaryDictionary config { get { return _config; } }

    public virtual void Configure(ElementaryDictionary config)
    {
        _config = config;
    }

    public Node node { get; set; }

    public virtual bool isAutoActivated { get { return true; } }

    public virtual System.Collections.IEnumerator Fire() { return null; }

    public virtual System.Collections.IEnumerator ProcessNotification(ElementaryType notification)
    {
        return null;
    }

    public virtual void SetActive(bool active)
    {
        // Visible when active, or when inactive but both visibleWhenNotActive and enabled.
        // invertVisibility flips the result, so an active event with inversion is hidden.
        isVisible = (active || (visibleWhenNotActive && isEnabled)) ^ invertVisibility;
        if (visuals != null)
            visuals.opacity = (isVisible ? 1 : 0);
    }
    public virtual void SetHasHero(bool hasHero) {}
    /// <summary>
    /// Node plays this sprite on itself when this event becomes current.
    /// </summary>
    public virtual string GetSpotSprite() { return "spot_active"; }

    protected virtual void Awake() {
        if (visuals == null)
        {
            PPSprite[] sprites = GetComponentsInChildren<PPSprite>();
            ParticleReference[] particles = GetComponentsInChildren<ParticleReference>();
            PPOpacityController[] opacities = GetComponentsInChildren<PPOpacityController>();
            if (sprites.Length > 0 || particles.Length > 0 || opacities.Length > 0)
            {
                PPOpacityController oc = gameObject.GetComponent<PPOpacityController>();

                for (int i = 0; i < sprites.Length; ++i)
                {
                    // Any child sprite, even one already linked, makes sure a controller exists,
                    // so visuals is always set when sprites are present.
                    EnsureOC(ref oc);
                    if (sprites[i].opacityController != null)
                        continue;
                    sprites[i].opacityController = oc;
                }
                for (int i = 0; i < particles.Length; ++i)
                {
                    if (particles[i].opacityController != null)
                        continue;
                    EnsureOC(ref oc);
                    particles[i].opacityController = oc;
                }
                for (int i = 0; i < opacities.Length; ++i)
                {
                    // GetComponentsInChildren can return the shared controller itself, so it is
                    // skipped to keep it from becoming its own parent.
                    if (opacities[i].opacityController != null || opacities[i] == oc)
                        continue;
                    EnsureOC(ref oc);
                    opacities[i].opacityController = oc;
                }
                // visuals can still be null here when only already-linked particles or controllers
                // were found.
                visuals = oc;
            }
        }
    }
    
    private void EnsureOC(ref PPOpacityController oc)
    {
        if (oc == null)
            oc = gameObject.AddComponent<WorldMapOpacityController>();
    }
    protected virtual void Start() {}
    protected virtual void OnDestroy() {}
}
