/*
 * Anything whose opacity can be read and set, from 0 (hidden) to 1 (opaque).
 */
public interface IPPOpaque
{
	float opacity { get; set; }
}
