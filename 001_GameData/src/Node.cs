/*
 * Represents a world map node. On Awake it collects child NodeEvent and NodeScript components into
 * dictionaries keyed by name, creates a straight Road to each connection that has no matching
 * child road, and links child sprites to opacity controllers. Its enabled state, and the state of
 * its events and scripts, lives in the current save's world map data under "nodes" and the node's
 * object name. Configure hands each event and script its saved subtree. Activate and Refresh then
 * choose the current event, set the spot sprite, and show or hide the node, its events and its
 * scripts.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using RalteNex;

public class Node : MonoBehaviour
{
    /// <summary>
    /// Fallback for isEnabled when the save holds no "enabled" entry for this node.
    /// </summary>
    public bool startEnabled = true;
    [HideInInspector]
    public PPButtonBase button;
    public bool isActive { get; private set; }
    public WorldMap map { get; set; }
    public Node[] connections;
    public bool isStartNode = false;
    public Dictionary<Node, Road> roads { get; private set; }
    public Dictionary<string, NodeEvent> events { get; private set; }
    public Dictionary<string, NodeScript> scripts { get; private set; }
    /// <summary>
    /// Set by RefreshEvents: the first enabled event, or null when the node is disabled or no event
    /// is enabled.
    /// </summary>
    public NodeEvent currentEvent { get; set; }

    public PPOpacityController icons;
    public bool hideIcons = false;

    public bool isEnabled
    {
        // Reads go through config, while writes go through configW, which fetches and caches the
        // node's save subtree on first use.
        get { return config.Bool("enabled", startEnabled); }
        set { configW["enabled"] = value; }
    }

    public ElementaryDictionary configW {
        // The key is the GameObject name, so nodes sharing a name would share the same saved
        // settings.
        get { return _config ?? (_config = GameData.Save.Current.WorldMap.data.DictionaryW("nodes").DictionaryW(name)); }
    }
    private ElementaryDictionary _config;

    public ElementaryDictionary config {
        get { return _config; }
    }

    private PPSprite _sprite;
    private NodeEvent[] _events;
    private NodeScript[] _scripts;
    private bool _hasHero;

    public Node() {
        roads = new Dictionary<Node, Road>();
    }

    /// <summary>
    /// Stores the node's data and gives each event and script the sub-dictionary under its own
    /// name. If "events" or "scripts" is missing, those children keep their current config. This
    /// must run after Awake, which fills _events and _scripts.
    /// </summary>
    public void Configure(ElementaryDictionary config)
    {
        _config = config;
        ElementaryDictionary econfig = _config.Dictionary("events");
        if (econfig != null)
        {
            for (int i = 0; i < _events.Length; ++i)
            {
                NodeEvent e = _events[i];
                ElementaryDictionary ecfg = econfig.Dictionary(e.name);
                e.Configure(ecfg);
            }
        }
        ElementaryDictionary sconfig = _config.Dictionary("scripts");
        if (sconfig != null)
        {
            for (int i = 0; i < _scripts.Length; ++i)
            {
                NodeScript s = _scripts[i];
                ElementaryDictionary scfg = sconfig.Dictionary(s.name);
                s.Configure(scfg);
            }
        }
    }

    /// <summary>
    /// Brings the node into its initial state: visibility follows isEnabled, a current event is
    /// chosen and every other event is hidden. Each script then gets its Activate call, which
    /// ignores repeated calls.
    /// </summary>
    public void Activate()
    {
        // update
        SetActive(isEnabled);
        RefreshEvents();
        // deactivate inactive events
        foreach (KeyValuePair<string, NodeEvent> kvp in events)
        {
            if (kvp.Value != currentEvent)
                kvp.Value.SetActive(false);
        }
        // activate scripts
        for (int i = 0; i < _scripts.Length; ++i)
            _scripts[i].Activate();
    }

    /// <summary>
    /// Repeats Activate's steps for later updates. Scripts only re-evaluate here after their own
    /// Activate has run.
    /// </summary>
    public void Refresh()
    {
        SetActive(isEnabled);
        RefreshEvents();
        for (int i = 0; i < _events.Length; ++i)
        {
            NodeEvent evt = _events[i];
            evt.SetActive(evt == currentEvent);
        }
        for (int i = 0; i < _scripts.Length; ++i)
            _scripts[i].Refresh();
    }

    /// <summary>
    /// Returns true only when the current event changed. The spot sprite is replayed on every call
    /// either way.
    /// </summary>
    private bool RefreshEvents()
    {
        NodeEvent newSpotEvent = null;
        if (isEnabled)
        {
            // Priority follows the order of _events: the first enabled event wins.
            foreach (NodeEvent evt in _events)
            {
                if (evt.isEnabled)
                {
                    newSpotEvent = evt;
                    break;
                }
            }
        }
        if (newSpotEvent == null)
        {
            _sprite.Play("spot_common");
        } else
        {
            _sprite.Play(newSpotEvent.GetSpotSprite());
        }
        
        // On a change, the old event is hidden and told the hero is gone. The new event is shown
        // and receives the hero state remembered by SetHasHero.
        if (newSpotEvent == currentEvent)
            return false;
        if (currentEvent != null)
        {
            currentEvent.SetActive(false);
            currentEvent.SetHasHero(false);
        }
        currentEvent = newSpotEvent;
        if (currentEvent != null)
        {
            currentEvent.SetActive(true);
            currentEvent.SetHasHero(_hasHero);
        }
        return true;
    }

    void Awake()
    {
        button = GetComponent<PPButtonBase>();
        _sprite = GetComponent<PPSprite>();
        _sprite.Play("spot_common");

        // GetComponentsInChildren also returns components on the node's own GameObject.
        _events = GetComponentsInChildren<NodeEvent>();
        _scripts = GetComponentsInChildren<NodeScript>();
        _opacityController = gameObject.AddComponent<WorldMapOpacityController>();
        _sprite.opacityController = _opacityController;

        scripts = new Dictionary<string, NodeScript>(_scripts.Length);
        for (int i = 0; i < _scripts.Length; ++i)
        {
            NodeScript s = _scripts[i];
            s.node = this;
            scripts[s.name] = s;
        }

        events = new Dictionary<string, NodeEvent>(_events.Length);
        for (int i = 0; i < _events.Length; ++i)
        {
            NodeEvent e = _events[i];
            e.node = this;
            events[e.name] = e;
        }

        Road[] exitRoads = GetComponentsInChildren<Road>();

        // A road is created only when no child Road already runs from this node to that
        // connection. The new road is baked immediately, so its path and length exist before it is
        // shown.
        foreach (Node conn in connections)
        {
            if (conn == null)
                continue;
            bool exists = false;
            for (int j = exitRoads.Length - 1; j >= 0; --j)
            {
                if (exitRoads[j].from == this && exitRoads[j].to == conn)
                {
                    exists = true;
                    break;
                }
            }
            if (exists)
                continue;
            GameObject roadObj = new GameObject("Road");
            roadObj.transform.parent = transform;
            Road r = roadObj.AddComponent<Road>();
            r.from = this;
            r.to = conn;
            r.isBezier = false;
            r.BakePath();
        }

        // Only direct children are scanned. Children carrying a NodeEvent are skipped because
        // NodeEvent.Awake links its own sprites.
        foreach (Transform child in transform)
        {
            if (child.GetComponent<NodeEvent>() != null)
                continue;
            PPSprite spr = child.GetComponent<PPSprite>();
            if (spr != null && spr.opacityController == null)
            {
                if (icons == null)
                {
                    icons = gameObject.AddComponent<WorldMapOpacityController>();
                    // With hideIcons set, icons start at the inverse of the node's opacity, so a
                    // node at 1 gives icons at 0.
                    icons.startOpacity = hideIcons ? (1 - _opacityController.startOpacity) : _opacityController.startOpacity;
                }
                spr.opacityController = icons;
            }
        }

        // icons can also be assigned in the inspector, so its opacity is set here even when this
        // method did not create it.
        if (icons != null) 
            icons.opacity = hideIcons ? (1 - _opacityController.startOpacity) : _opacityController.startOpacity;

    }

    /// <summary>
    /// Created in Awake, so SetActive must not run before Awake.
    /// </summary>
    private WorldMapOpacityController _opacityController;

    /// <summary>
    /// Opacity is all or nothing: 1 when active and 0 otherwise. Icons follow that value, or its
    /// inverse when hideIcons is set.
    /// </summary>
    public void SetActive(bool active)
    {
        isActive = active;
        _opacityController.opacity = active ? 1 : 0;
        if (icons != null)
            icons.opacity = hideIcons ? (1 - _opacityController.opacity) : _opacityController.opacity;
    }

    /// <summary>
    /// The hero state is remembered so that an event chosen later in RefreshEvents receives it too.
    /// </summary>
    public virtual void SetHasHero(bool hasHero)
    {
        _hasHero = hasHero;
        if (currentEvent != null)
            currentEvent.SetHasHero(_hasHero);
    }
}
