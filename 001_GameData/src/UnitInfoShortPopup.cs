/*
 * Base popup describing a creature: its icon, title, wrapped description, special properties, a
 * row of level stars and its first special ability. Configuration reads the creature property,
 * which must be set beforehand; when it is null, configuration does nothing. The ability button
 * opens an InfoPopup in front of this one. That popup describes the ability when it is unlocked
 * and shows a generic locked message otherwise. The OK button closes the popup.
 */
using RalteNex;
using UnityEngine;

public class UnitInfoShortPopup : Popup
{
    [SerializeField]
    private PPButtonBase _okButton = null;
    [SerializeField]
    private PPSprite _creatureIcon = null;
    [SerializeField]
    private TextMesh _titleText = null;
    [SerializeField]
    private TextMesh _descriptionText = null;
    [SerializeField]
    private PPTextMesh _specialText = null;
    [SerializeField]
    private Transform _stars = null;
    [SerializeField]
    private float _starsSpacing = 0f;
    [SerializeField]
    private GameObject _starPrototype = null;
    [SerializeField]
    private PPOpacityController _ablilityOpacity = null;
    [SerializeField]
    private PPButtonBase _abilityButton = null;
    [SerializeField]
    [PPSpriteProperty("@_abilityBackground")]
    private string _unlockedAbilityBackground = null;
    [SerializeField]
    private PPSprite _abilityBackground = null;
    [SerializeField]
    private PPSprite _abilityIcon = null;
    
    [SerializeField]
    private InfoPopup _infoPopupPrototype;
    
    public CreatureMetadata creature
    {
        get; set;
    }

    protected override void OnConfigure()
    {
        if (creature == null) return;
        
        Creature data = creature.creature;
        // Only the first special action is shown. When there is none, or it is null, the ability
        // widgets keep their prefab state.
        if (data.specialActions != null && data.specialActions.Length > 0 && data.specialActions[0] != null)
        {
            CreatureAction action = data.specialActions[0];
            bool locked = action.isLocked;
            // An unlock component attached to this same action overrides isLocked using a saved
            // flag. Only the first matching component is used.
            UnlockCreatureSpecialAction[] unlockables = data.GetComponents<UnlockCreatureSpecialAction>();
            for (int i = 0; i < unlockables.Length; ++i)
            {
                UnlockCreatureSpecialAction unlock = unlockables[i];
                if (unlock.action == action)
                {
                    // Unlocked when the flag differs from flagNotSet. For example, flag true and
                    // flagNotSet false give true XOR false = true, so locked is false. Flag false
                    // and flagNotSet false stays locked.
                    locked = !(GameData.Save.Current.Variables.Data.Bool(unlock.conditionFlag, false) ^ unlock.flagNotSet);
                    break;
                }
            }

            // Opacity and enabling are set in both cases; only the unlocked case swaps in the
            // ability's own background and icon.
            _ablilityOpacity.opacity = 1f;
            _abilityButton.IsEnabled = true;
            if (!locked)
            {
                _abilityBackground.Play(_unlockedAbilityBackground);
                _abilityIcon.ChangeBundle(action.iconSpriteBundle);
                _abilityIcon.Play(action.iconSprite);
                _abilityButton.Tap = OnHintUnlockedTap;
            }
            else
                _abilityButton.Tap = OnHintLockedTap;
        }

        _creatureIcon.ChangeBundle(creature.iconSpriteBundle);
        _creatureIcon.Play(creature.iconSprite);
        
        _titleText.text = Extensions.IfWhiteSpace(creature.title, creature.className);
        // Description and special text are both wrapped at 35 characters per line.
        _descriptionText.text = PPText.Wrap(creature.description, 35);
        string special = creature.special;
        int left = 0;
        int length = special.Length;
        // Trims the special text by index. An empty result or a lone '-' counts as having no
        // special properties, which shows a localized message at 0.6 opacity.
        PPText.TrimIndex(special, ref left, ref length);
        if (length == 0 || (length == 1 && special[left] == '-'))
        {
            _specialText.text = Localization.GetMessage("Popups.NoSpecialProperties");
            _specialText.opacity = 0.6f;
        }
        else
            _specialText.text = PPText.Wrap(creature.special, 35);
        if (creature.level > 0)
        {
            Vector3 basePos = _stars.position;
            // Centers the stars on _stars. For level 3 with spacing s, the stars land at -s, 0 and
            // +s.
            basePos.x -= 0.5f * _starsSpacing * (creature.level - 1);
            for (int i = 0; i < creature.level; ++i)
            {
                GameObject go = (GameObject)Instantiate(_starPrototype, basePos, Quaternion.identity);
                // Each star is parented under _stars and enabled after placement, since the
                // prototype itself may be inactive.
                go.transform.parent = _stars;
                go.SetActive(true);
                basePos.x += _starsSpacing;
            }
        }
    }

    private void OnHintUnlockedTap(PPButtonBase button)
    {
        // Localization keys come from the action's class name plus .Title and .Text. The popup
        // sits 5 units nearer in z than this one.
        CreatureAction action = creature.creature.specialActions[0];
        Vector3 basePos = transform.position;
        basePos.z -= 5f;
        InfoPopup popup = (InfoPopup)Instantiate(_infoPopupPrototype, basePos, Quaternion.identity);
        popup.title = Localization.GetMessage("Actions." + action.className + ".Title");
        popup.description = Localization.GetMessage("Actions." + action.className + ".Text");
        popup.iconSpriteBundle = action.iconSpriteBundle;
        popup.iconSprite = action.iconSprite;
        popup.gameObject.SetActive(true);
    }

    private void OnHintLockedTap(PPButtonBase button)
    {
        Vector3 basePos = transform.position;
        basePos.z -= 5f;
        InfoPopup popup = (InfoPopup)Instantiate(_infoPopupPrototype, basePos, Quaternion.identity);
        popup.title = Localization.GetMessage("Popups.AbilityLocked.Title");
        popup.description = Localization.GetMessage("Popups.AbilityLocked.Text");
        // The locked hint uses the ability background's bundle and start sprite as its icon, since
        // the ability icon isn't shown while locked.
        popup.iconSpriteBundle = _abilityBackground.spriteBundle;
        popup.iconSprite = _abilityBackground.startSprite;
        popup.gameObject.SetActive(true);
    }

    protected override void OnOpen()
    {
        // The OK button's handler is replaced outright, so any earlier one is dropped.
        _okButton.Tap = Close;
    }
}
