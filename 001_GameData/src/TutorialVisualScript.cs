/*
 * Shows its visual only while the node script is effectively enabled and the save's progress has
 * not disabled tutorials.
 */
using UnityEngine;
using RalteNex;

public class TutorialVisualScript : NodeScript
{
    public PPOpacityController visual;

    public override void SetEnabled(bool enabled)
    {
        visual.opacity = enabled && !GameData.Save.Current.Progress.disableTutorial ? 1 : 0;
    }
}
