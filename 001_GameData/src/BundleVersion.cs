/*
 * On start, shows the platform-reported application version in a text mesh.
 */
using RalteNex;
using UnityEngine;

public class BundleVersion : MonoBehaviour
{
    public PPTextMesh textMesh;

    private void Start()
    {
        textMesh.text = PlatformUtilities.GetVersion();
    }
}
