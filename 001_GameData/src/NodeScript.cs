/*
 * Base class for node behaviour that switches on and off together with its node. Its "enabled"
 * flag is saved under the node's "scripts" entry, keyed by the script's GameObject name.
 * SetEnabled is not called before the first Activate. After that, Refresh and the isEnabled setter
 * call it only when the combined node-and-script state actually changes.
 */
using UnityEngine;
using RalteNex;

public class NodeScript : MonoBehaviour
{
    public bool startEnabled = true;
    public bool isEnabled
    {
        get { return config.Bool("enabled", startEnabled); }
        set
        {
            // Writing an equal value is skipped, which avoids a save write and a refresh.
            if (value == isEnabled)
                return;
            configW["enabled"] = value;
            Refresh();
        }
    }

    public Node node { get; set; }

    protected ElementaryDictionary configW
    {
        get
        {
            return
                _config
                ?? (_config = node.configW.DictionaryW("scripts").DictionaryW(name));
        }
    }
    private ElementaryDictionary _config;

    protected ElementaryDictionary config { get { return _config; } }
    
    private bool _isActivated;
    private bool _effectiveEnabled;

    public void Activate()
    {
        if (_isActivated)
            return;
        _isActivated = true;
        // The effective state needs both the node and this script enabled.
        _effectiveEnabled = node.isEnabled && isEnabled;
        SetEnabled(_effectiveEnabled);
    }

    public void Refresh()
    {
        // Before Activate, changes are only stored; Activate applies them later.
        if (!_isActivated)
            return;
        bool enabled = node.isEnabled && isEnabled;
        if (_effectiveEnabled != enabled)
        {
            _effectiveEnabled = enabled;
            SetEnabled(_effectiveEnabled);
        }
    }

    public virtual void Configure(ElementaryDictionary config)
    {
        _config = config;
    }

    public virtual void SetEnabled(bool enabled) {}
}
