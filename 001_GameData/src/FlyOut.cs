/*
 * Moves an object upward at speed per second of the Background1 time controller, fading its
 * opacity linearly from 1 to 0 and destroying it after time seconds; travelled accumulates the
 * distance moved.
 */
using RalteNex;
using UnityEngine;

public class FlyOut : MonoBehaviour
{
    public float time;
    public float speed;
    public PPOpacityController opacityController;

    public float travelled { get; set; }

    private Transform _transform;
    private TimeController _time;
    
    private float _timeElapsed;

    void Start()
    {
        _transform = transform;
        _time = TimeManager.current.GetController((int)TimeGroupEnum.Background1);
    }

    void Update()
    {
        _timeElapsed += _time.dt;

        if (_timeElapsed >= time)
        {
            Destroy(gameObject);
            // Returning avoids moving the object on the frame it is destroyed, since Destroy takes
            // effect at the end of the frame.
            return;
        }

        if (opacityController != null)
        {
            // E.g. time 2 and 0.5 elapsed gives opacity 0.75.
            opacityController.opacity = 1.0f - (_timeElapsed / time);
        }

        var offset = _time.dt * speed;

        var position = _transform.position;
        position.y += offset;
        _transform.position = position;

        travelled += offset;
    }
}
