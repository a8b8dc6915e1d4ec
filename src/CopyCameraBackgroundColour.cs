using UnityEngine;
/// <summary>
/// This script copies the camera background colour to the simple graphic its attached to.
/// </summary>
[RequireComponent(typeof(SimpleGraphic))]
public class CopyCameraBackgroundColour : MonoBehaviour {
    void Start () { }
    void OnEnable()
    {
        // Runs on every enable rather than once, so the graphic picks up any background colour
        // change made while it was disabled.
        Color newColour = Camera.main.backgroundColor;
        // Alpha is forced to 1 so the graphic is always opaque, whatever alpha the camera
        // background holds.
        newColour.a = 1;
        GetComponent<SimpleGraphic>().color = newColour;
    }
}
