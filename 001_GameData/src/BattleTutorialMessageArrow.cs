/*
 * Adds a pulsing arrow to the tutorial message and lets the callout be mirrored vertically (down)
 * or horizontally (right). Each flip negates, along one axis, the arrow's scale, the pulse origin
 * and offset, the sprite's offset and the text position.
 */
using UnityEngine;
using RalteNex;

public class BattleTutorialMessageArrow : BattleTutorialMessage {
    [SerializeField]
    protected PPSprite arrow;
    [SerializeField]
    protected PositionPulse arrowPulse;

    private bool _down;
    public bool down {
        get {
            return _down;
        }
        set {
            // The flip runs only on an actual change, because negating twice would undo the
            // mirror; down and right are independent and can be combined.
            if (_down == value) {
                return;
            }
            _down = value;
            Vector2 s = arrow.scale;
            s.y = -s.y;
            arrow.scale = s;
            Vector3 origin = arrowPulse.origin;
            origin.y = -origin.y;
            arrowPulse.origin = origin;
            Vector3 offset = arrowPulse.offset;
            offset.y = -offset.y;
            arrowPulse.offset = offset;
            arrowPulse.Refresh();
            // Expects a PPSprite on the same GameObject as this message.
            PPSprite rect = GetComponent<PPSprite>();
            Vector2 offs = rect.offset;
            offs.y = -offs.y;
            rect.offset = offs;
            Transform t = textMesh.transform;
            Vector3 p = t.localPosition;
            p.y = -p.y;
            t.localPosition = p;
        }
    }

    private bool _right;
    public bool right {
        get {
            return _right;
        }
        set {
            if (_right == value) {
                return;
            }
            _right = value;
            Vector2 s = arrow.scale;
            s.x = -s.x;
            arrow.scale = s;
            Vector3 origin = arrowPulse.origin;
            origin.x = -origin.x;
            arrowPulse.origin = origin;
            Vector3 offset = arrowPulse.offset;
            offset.x = -offset.x;
            arrowPulse.offset = offset;
            arrowPulse.Refresh();
            PPSprite rect = GetComponent<PPSprite>();
            Vector2 offs = rect.offset;
            offs.x = -offs.x;
            rect.offset = offs;
            Transform t = textMesh.transform;
            Vector3 p = t.localPosition;
            p.x = -p.x;
            t.localPosition = p;
        }
    }
}
