/*
 * The state a touch record shows for the current frame. The code names each state in more than
 * one way (Unity's phases and press/release words), so those names stand as aliases of one value.
 */
public enum PPTouchState
{
	Began, Down = Began, Pressed = Began,
	Moved, Continued = Moved,
	Ended, Released = Ended,
	Canceled, Cancelled = Canceled, Interrupted = Canceled,
	// A hover pointer that stands still.
	Passive,
}
