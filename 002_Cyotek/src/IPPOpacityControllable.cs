/*
 * Receives the effective opacity of the PPOpacityController it registered with, each time it changes.
 */
public interface IPPOpacityControllable
{
	void ControllerOpacityChanged(float value);
}
