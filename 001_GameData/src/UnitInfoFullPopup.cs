/*
 * Extends the short unit info popup with numeric stats and tappable attribute tooltips.
 * Configuration fills damage, hit points, defenses, speed and initiative from the creature's data.
 * While the popup is open, a per-frame coroutine closes the current tooltip on any new touch. It
 * spawns a tooltip above whichever attribute button fired, using text looked up by that button's
 * Tag. Closing stops the coroutine and closes any open tooltip.
 */
using System.Collections;
using System.Collections.ObjectModel;
using RalteNex;
using UnityEngine;

public class UnitInfoFullPopup : UnitInfoShortPopup
{
    [SerializeField]
    private TextMesh _damageText = null;
    [SerializeField]
    private TextMesh _hpText = null;
    [SerializeField]
    private TextMesh _physDefText = null;
    [SerializeField]
    private TextMesh _magDefText = null;
    [SerializeField]
    private TextMesh _speedText = null;
    [SerializeField]
    private TextMesh _initiativeText = null;

    [SerializeField]
    private PPButtonBase[] _attributeButtons = null;
    
    [SerializeField]
    private Tooltip _tooltipPrototype;
    private Tooltip _tooltip = null;

    protected override void OnConfigure()
    {
        // The creature is checked before the base call, so with no creature neither level of
        // configuration runs.
        if (creature == null) return;

        base.OnConfigure();

        ActionDamageDisplayInfo damageInfo = new ActionDamageDisplayInfo();
        // Without a default action, the freshly constructed display info is kept.
        if (creature.creature.defaultAction != null)
            damageInfo = creature.creature.defaultAction.GetDamageDisplayInfo();
        
        // Shows 0 when the maximum is not positive, a single number when min equals max (e.g. 5),
        // and otherwise a range such as 3-7.
        if (damageInfo.maxValue <= 0)
            _damageText.text = "0";
        else if (damageInfo.maxValue == damageInfo.minValue)
            _damageText.text = damageInfo.maxValue.ToString();
        else
            _damageText.text = damageInfo.minValue.ToString() + "-" + damageInfo.maxValue.ToString();
        
        CreatureAttributes attributes = creature.creature.attributes;
        _hpText.text = attributes.maxHitPoints.ToString();
        // Defenses are shown as percentages by appending a '%' character.
        _physDefText.text = attributes.physicalDefense.ToString() + '%';
        _magDefText.text = attributes.magicalDefense.ToString() + '%';
        _speedText.text = attributes.speed.ToString();
        _initiativeText.text = attributes.initiative.ToString();
    }
    
    protected override void OnOpen()
    {
        base.OnOpen();
        StartCoroutine("CheckTooltips");
    }

    protected override void OnClose()
    {
        StopCoroutine("CheckTooltips");
        if (_tooltip)
        {
            _tooltip.Close();
            _tooltip = null;
        }
        base.OnClose();
    }

    private IEnumerator CheckTooltips()
    {
        while (true)
        {
            // Touches are checked before buttons, so a touch beginning this frame closes the old
            // tooltip. A button firing in the same frame then opens a new one.
            if (_tooltip)
            {
                ReadOnlyCollection<PPTouchInfo> touches = touchLayer.Touches;
                for (int i = 0; i < touches.Count; ++i)
                {
                    if (touches[i].State == PPTouchState.Began)
                    {
                        _tooltip.Close();
                        _tooltip = null;
                        break;
                    }
                }
            }

            for (int i = 0; i < _attributeButtons.Length; ++i)
            {
                PPButtonBase button = _attributeButtons[i];
                if (button.fireAction)
                {
                    if (_tooltip)
                        _tooltip.Close();
                    Vector3 pos = button.transform.position;
                    // The tooltip sits 3 units nearer in z and 20 units above the button. Only the
                    // first firing button in the array is handled each frame.
                    pos.z -= 3f;
                    pos.y += 20f;
                    _tooltip = (Tooltip)Instantiate(_tooltipPrototype, pos, Quaternion.identity);
                    _tooltip.text = Localization.GetMessage(button.Tag);
                    _tooltip.gameObject.SetActive(true);
                    break;
                }
            }
            
            yield return null;
        }
    }
}
