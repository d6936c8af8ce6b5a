/*
 * Shifts target while a sprite button on this object shows Disabled, and Normal puts it back.
 */
using UnityEngine;

public class PPSpriteButtonDisabledShift : MonoBehaviour
{
	public Transform target;
	public Vector3 shift;

    Vector3? _normalPosition;

    void Awake()
    {
        if (_normalPosition == null)
            _normalPosition = target.localPosition;
    }

    void OnButtonStateNormal()
    {
        if (_normalPosition == null)
            return;

        target.localPosition = _normalPosition.Value;
    }

    void OnButtonStateDisabled()
    {
        if (_normalPosition == null)
            _normalPosition = target.localPosition;

        // The offset is taken from the recorded position, not the current one, so repeated
        // Disabled messages never accumulate.
        target.localPosition = _normalPosition.Value + shift;
    }
}
