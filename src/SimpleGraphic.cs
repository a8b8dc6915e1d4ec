using UnityEngine.UI;

/// <summary>
/// A plain block of colour with no texture or text: the touch blocker and fade curtain of the UI
/// manager, and the backdrop that copies the camera colour. Colour and enabled come from Graphic.
/// </summary>
public class SimpleGraphic : Graphic
{
}
