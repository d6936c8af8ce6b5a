/*
 * Maker of a shared PPMaterial; told when the material's last reference is released.
 */
public interface IPPMaterialFactory
{
	void FreeMaterial(PPMaterial material);
}
