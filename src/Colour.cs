/*
 * Wraps a Color with an index and a name, and keeps its hue, saturation and value cached. Set
 * stores the colour and works out HSV at once; the Hue, Saturation and Value getters also work it
 * out on first read if hsvSet is still false.
 */
using UnityEngine;

/// <summary>
/// Cached Colour version.
/// </summary>
[System.Serializable]
public class Colour
{
	/// <summary>
	/// Extended name.
	/// </summary>
    [HideInInspector]
    string name;
    bool hsvSet = false;
    float hue;
    float saturation;
    float value;

    [SerializeField]
    private string colourName = string.Empty;
    [SerializeField]
    private int colourIndex = -1;
    [SerializeField]
    private Color colour = Color.magenta;

    /// <summary>
    /// Works best when set to an unique value; will not check for duplicates..
    /// </summary>
    /// <param name="colourIndex">Colour index.</param>
    /// <param name="color">Color.</param>
	public Colour(int colourIndex, Color color, string colourName)
	{
		Set(colourIndex, ref color, colourName);
	}

	public string ColourName { get { return colourName; } }

    public int ColourIndex { get { return colourIndex; } }

    public Color Color { get { return colour; } }

	/// <summary>
	/// Converts the stored RGB into the three cached HSV fields and marks them valid, so later
	/// getter calls skip the conversion.
	/// </summary>
	void SetHSV()
    {
		HelperMethods.RGBtoHSV(colour.r, colour.g, colour.b, out hue, out saturation, out value);
        hsvSet = true;
    }

    public float Hue
    {
        get
        {
            if (!hsvSet) SetHSV();
            return hue;
        }
    }

    public float Saturation
    {
        get
        {
            if (!hsvSet) SetHSV();
            return saturation;
        }
    }

    public float Value
    {
        get
        {
            if (!hsvSet) SetHSV();
            return value;
        }
    }

	/// <summary>
	/// Recomputes HSV at the end, so the cache never holds values from the previous colour.
	/// </summary>
	public void Set(int colourIndex, ref Color color, string colourName)
    {
		this.colourIndex = colourIndex;
		colour = color;
		this.colourName = colourName;
		SetHSV();
    }
}
