/*
 * Base for components that expose a settable TimeController through an abstract time property.
 */
using UnityEngine;

public abstract class TimeControlledBehaviour : MonoBehaviour
{
	public abstract TimeController time { get; set; }
}
