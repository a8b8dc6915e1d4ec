using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;


public static class HelperMethods
{
    /// <summary>
    /// Multiplying a 0–255 channel by this gives 0–1, e.g. 128 * (1/255) ≈ 0.502.
    /// </summary>
    public const float Col32ToCol = 1f / 255f;
    public const byte ColToCol32 = byte.MaxValue;

    private static Camera m_mainCam;
    private static TextMesh[] m_textBoxes;

    /// <summary>
    /// State for GetNewColour. The three flags step like a three-bit counter with r as the lowest
    /// bit, so all eight on/off combinations come round, including all off.
    /// </summary>
    public static bool r = true;
    public static bool g = false;
    public static bool b = false;

    /// <summary>
    /// Returns null before any box has been added and for any index outside the array.
    /// </summary>
    public static TextMesh GetTextBox(int index)
    {
        if (m_textBoxes == null || index < 0 || index >= m_textBoxes.Length)
        {
            return null;
        }
        return m_textBoxes[index];
    }

    /// <summary>
    /// Instead of passing in rect to force into desired location
    /// We just return the modifying world position
    /// However rect allows us to useful calculate variables
    ///
    /// Transform pos is a top left anchor point
    /// Cause I will have this following transform when it moves
    /// So it is easier
    /// </summary>
    public static Vector3 ForceTransformIntoViewPort(Vector3 trPosTopLeft, Rect rect = new Rect())
    {
        // Get the bottom right point here
        float height = trPosTopLeft.y - rect.height;
        // World y grows upward, so the bottom-right corner is at x + width and y - height. The
        // default empty Rect makes both corners the same point.
        float width = trPosTopLeft.x + rect.width;

        // World to Viewport
        Vector3 topLeftWorldToV = Camera.main.WorldToViewportPoint(trPosTopLeft);
        Vector3 bottomRightWorldToV = Camera.main.WorldToViewportPoint(new Vector3(width, height, trPosTopLeft.z));

        Vector3 newWorldPosition = new Vector3(trPosTopLeft.x, trPosTopLeft.y, trPosTopLeft.z);
        // Checks run left, right, bottom, top. Each one rebuilds the point from the original
        // viewport coordinates, so a later match replaces an earlier one. Keeping the viewport z
        // keeps the result at the same camera depth.
        if (topLeftWorldToV.x < 0)
            newWorldPosition = Camera.main.ViewportToWorldPoint(new Vector3(0, topLeftWorldToV.y, topLeftWorldToV.z));
        if (bottomRightWorldToV.x > 1)
        {
            // Moving back by the width puts the right edge on the viewport edge instead of the
            // top-left corner.
            newWorldPosition = Camera.main.ViewportToWorldPoint(new Vector3(1, topLeftWorldToV.y, topLeftWorldToV.z));
            // If we just viewport into 1, our rect width will affect
            newWorldPosition.x -= rect.width;
        }

        if (bottomRightWorldToV.y < 0)
        {
            newWorldPosition = Camera.main.ViewportToWorldPoint(new Vector3(topLeftWorldToV.x, 0, topLeftWorldToV.z));
            // So we transform her to 0, but we want to maintain where she was in top left conner
            // We have to move her up a little
            newWorldPosition.y += rect.height;
        }
        if (topLeftWorldToV.y > 1)
            newWorldPosition = Camera.main.ViewportToWorldPoint(new Vector3(topLeftWorldToV.x, 1, topLeftWorldToV.z));

        trPosTopLeft = newWorldPosition;
        return newWorldPosition;
    }


    /// <summary>
    /// http://answers.unity3d.com/questions/541514/rect-in-world-space.html
    /// </summary>
    public static Vector2 GetBoundsTopLeftPoint(Bounds bounds)
    {
        // Extents are half sizes: centre (2,3) with extents (1,1) gives (1,4). Converting to
        // Vector2 drops z.
        return bounds.center + new Vector3(-bounds.extents.x, bounds.extents.y, 0);
    }

    /// <summary>
    /// http://answers.unity3d.com/questions/541514/rect-in-world-space.html
    /// </summary>
    public static Vector2 GetBoundsBottomRightPoint(Bounds bounds)
    {
        // With centre (2,3) and extents (1,1) this gives (3,2).
        return bounds.center + new Vector3(bounds.extents.x, -bounds.extents.y, 0);
    }

    /// <summary>
    /// http://forum.unity3d.com/threads/recttransform-how-to-get-the-width-height-in-world-size.282751/#post-1957062
    /// </summary>
    public static bool GetWorldSizeOfRectTransform(RectTransform rt, out Vector3 size)
    {
        // Size stays zero and false is returned when rt is null or the projection fails.
        size = Vector3.zero;
        if (rt == null)
            return false;

        Vector3 LowerLeft;
        // Screen point (0,0) is the bottom-left screen corner. Doubling its absolute world
        // coordinates gives the full size only when the screen centre projects to the world
        // origin.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, Vector2.zero, Camera.main, out LowerLeft))
        {
            size.x = (LowerLeft.x < 0 ? LowerLeft.x * -1f : LowerLeft.x) * 2f;
            size.y = (LowerLeft.y < 0 ? LowerLeft.y * -1f : LowerLeft.y) * 2f;
            return true;
        }
        return false;
    }

    public static Vector2 GetPerpendicular(this Vector2 v)
    {
        // Rotates 90 degrees counter-clockwise, e.g. (1,0) becomes (0,1).
        return new Vector2(-v.y, v.x);
    }

    /// <summary>
    /// Get a common bounds between all renderers
    /// </summary>
    public static Rect GetCommonBounds(Renderer[] renderers)
    {
        // Null or empty input gives a zero-size Rect at the origin.
        if (renderers == null || renderers.Length == 0)
        {
            return new Rect();
        }

        // http://stackoverflow.com/questions/5018452/calculating-the-bounding-box-of-a-cube-given-the-positions-of-its-vertices#
        Vector2 min = GetBoundsTopLeftPoint(renderers[0].bounds);
        Vector2 max = GetBoundsBottomRightPoint(renderers[0].bounds);

        // We need 2 point to get extremeties
        // Try to work 1 side... So we create boundingbox from 1 max quad to other min quads
        // Now try to get all other... How do we do that?

        // Just worry about mins
        // MINs passed in from center square
        // Get anything that is minimum
        for (int i = 1; i < renderers.Length; i++)
        {
            Vector2 rendererMin = GetBoundsTopLeftPoint(renderers[i].bounds);

            // Smallest x//
            min.x = (rendererMin.x < min.x) ? rendererMin.x : min.x;
            // Bigger y//
            min.y = (rendererMin.y > min.y) ? rendererMin.y : min.y;

            Vector2 rendererMax = GetBoundsBottomRightPoint(renderers[i].bounds);
            // Bigger x//
            max.x = (rendererMax.x > max.x) ? rendererMax.x : max.x;
            // Smaller y//
            max.y = (rendererMax.y < max.y) ? rendererMax.y : max.y;
        }

        return GetRectFromTwoPoints(min, max); ;
    }


    public static Rect GetRectFromTwoPoints(Vector2 topLeft, Vector2 bottomRight)
    {
        // Here y is the top edge and height runs downward: topLeft (0,5) and bottomRight (4,1)
        // give Rect(0,5,4,4).
        return new Rect(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, topLeft.y - bottomRight.y);
    }

    public static float SetDigitNum(float value, uint numDigits)
    {
        // Rounds to numDigits decimals: 3.14159 with 2 gives 314 * 0.01, about 3.14. The result is
        // a float, so it can differ slightly from the exact decimal.
        float c = Mathf.Pow(10.0f, numDigits);
        float div = Mathf.Pow(0.1f, numDigits);
        return Mathf.RoundToInt(value * c) * div;
    }

    // HELPER DRAW TEXT
    public static int AddHelperTextBox(TextMesh newbox)
    {
        // A new array starts with one null slot, so the first added box gets index 1 and
        // GetTextBox(0) returns null.
        if (m_textBoxes == null)
            m_textBoxes = new TextMesh[1];

        m_textBoxes = m_textBoxes.AddItemToArray<TextMesh>(newbox);
        // The returned index is the one to pass to GetTextBox.
        return m_textBoxes.Length - 1;
    }

    public static TextMesh SetAsCoordinateText(TextMesh textBox, Vector2 pos)
    {
        // ToString uses the current culture, so the decimal separator can vary by device.
        string description =  string.Format("{0} {1}",pos.x.ToString(), pos.y.ToString());
        textBox.text = description;

        MeshRenderer meshRndr = textBox.GetComponent<MeshRenderer>();
        // Without a MeshRenderer only the text is set; the name and position stay unchanged.
        if (meshRndr == null)
            return textBox;

        // Name object
        textBox.gameObject.name = description;

        // TextBox use Transform not Rect transform
        // Withddt... Lets see if this works
        pos.x -= meshRndr.bounds.size.x * 0.5f;
        // Shifts the position by half the rendered size. Size (2,1) at (0,0) puts the transform at
        // (-1,0.5).
        pos.y += meshRndr.bounds.size.y * 0.5f;
        textBox.transform.position = pos;

        return textBox;
    }



    /// <summary>
    /// Always allocates length + 1 and never changes source, so callers must keep the returned
    /// array. Null source counts as empty.
    /// </summary>
    public static T[] AddItemToArray<T>(this T[] source, T newItem)
    {
        source = InstantiateArrayIfNeeded(source);
        int length = source != null ? source.Length : 0;
        T[] array = new T[length + 1];
        for (int i = 0; i < length; i++)
        {
            array[i] = source[i];
        }
        array[array.Length - 1] = newItem;
        return array;
    }

    /// <summary>
    /// A non-null list is returned unchanged. A capacity of zero or less uses the default capacity.
    /// </summary>
    public static List<T> InstantiateListIfNeeded<T>(this List<T> _obj, int capacity = -1)
    {
        if (_obj == null)
        {
            if (capacity > 0)
            {
                _obj = new List<T>(capacity);
            }
            else
            {
                _obj = new List<T>();
            }
        }
        return _obj;
    }


    public static T[] InstantiateArrayIfNeeded<T>(T[] _array)
    {
        if (_array == null)
        {
            _array = new T[0];
        }
        return _array;
    }

    /// <summary>
    /// Camera.main is looked up once. Unity's null check on a destroyed camera makes it look up
    /// again.
    /// </summary>
    public static Camera GetMainCam()
    {
        if (m_mainCam != null)
        {
            return m_mainCam;
        }
        else
        {
            m_mainCam = Camera.main;
            return m_mainCam;
        }
    }

    public static Vector3 GetScreenPosToWorldPos(Vector3 screenpos)
    {
        // For ScreenToWorldPoint, z is the distance in front of the camera. Any incoming z is
        // replaced by 5 units.
        screenpos.z = 5.0f;
        return GetMainCam().ScreenToWorldPoint(screenpos);
    }

    public static Vector3 V2ToV3(this Vector2 v2)
    {
        return new Vector3(v2.x, v2.y, 0);
    }

    public static Vector3 GetClosestPointOnLine(Vector3 vectorAOrigin, Vector3 vectorA, Vector3 point)
    {
        Vector3 vector = vectorA.normalized;
        float d = Vector3.Dot(point - vectorAOrigin, vector);
        Vector3 translationVectorA = vector * d;
        Vector3 pointOnA = vectorAOrigin + translationVectorA;
        return pointOnA;
    }

    public static Vector2 V3ToV2(this Vector3 v3)
    {
        return new Vector2(v3.x, v3.y);
    }

    /// <summary>
    /// Creates a text box game object
    /// Make sure to be initialized
    /// </summary>
    public static TextMesh CreateTextBox(int fontSize, float scale, string name = null)
    {
        // The new object is created at the scene root, at the origin.
        GameObject game = new GameObject();

        MeshRenderer meshRenderer = game.AddComponent<MeshRenderer>();
        meshRenderer.receiveShadows = false;
        meshRenderer.shadowCastingMode = ShadowCastingMode.Off;

        TextMesh textMesh = game.AddComponent<TextMesh>();
        textMesh.fontSize = fontSize;
        Vector3 localScale = new Vector3(scale, scale, scale);
        textMesh.transform.localScale = localScale;

        // Font
        textMesh.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        textMesh.alignment = TextAlignment.Center;

        return textMesh;
    }

    public static TextMesh InitTextMesh(TextMesh textMesh, string description, ref Color color, Vector3 position)
    {
        if (textMesh == null)
            return null;

        textMesh.text = description;
        textMesh.color = color;
        textMesh.transform.position = position;

        return textMesh;
    }

    public static bool IsInf(float value)
    {
        // NaN is not infinite, so FixInf leaves NaN components as they are.
        return float.IsNegativeInfinity(value) || float.IsPositiveInfinity(value);
    }

    public static void FixInf(ref Vector3 value)
    {
        Vector3 newV = value;

        newV.x = IsInf(value.x) ? 0 : newV.x;

        newV.y = IsInf(value.y) ? 0 : newV.y;

        newV.z = IsInf(value.z) ? 0 : newV.z;

        value = newV;
    }

    /// <summary>
    /// 0 - 255 color to 0.0f - 1.0f
    /// </summary>
    public static Color ToColor(this Color32 col32)
    {
        // 255 * (1/255) gives 1, so a full channel maps to exactly 1.
        return new Color(col32.r * Col32ToCol,
            col32.g * Col32ToCol,
            col32.b * Col32ToCol,
            col32.a * Col32ToCol);
    }

    /// <summary>
    /// 0F - 1.0 Col to 0 - 255
    /// </summary>
    public static Color32 ToColor32(this Color col)
    {
        // Inputs outside 0–1 are not clamped. The byte cast keeps the low 8 bits, so 1.2 * 255 =
        // 306 becomes 50.
        return new Color32((byte)Mathf.RoundToInt(col.r * byte.MaxValue), 
            (byte)Mathf.RoundToInt(col.g * byte.MaxValue),
            (byte)Mathf.RoundToInt(col.b * byte.MaxValue),
            (byte)Mathf.RoundToInt(col.a * byte.MaxValue));
    }

    /// <summary>
    /// Gets a random color
    /// </summary>
    public static Color GetNewColour()
    {
        // The colour is built from the flags before they step. From (r,g,b) = (on,off,off) the
        // next states are (off,on,off), then (on,on,off), then (off,off,on).
        bool temp = true;

        // Whats going on here?
        // Boolean r is set to true, g,b = false
        // So colors will always equal...
        Color retVal = new Color(r ? byte.MaxValue : 0,
            g ? byte.MaxValue : 0,
            b ? byte.MaxValue : 0);

        // So first is true for red : 255, and gb both false 0
        // Then red gets inverted false... and g becomes 255
        // Then green gets inverted false... and b becomes 255
        // Then all false... back to red again = 255
        // Dirty
        if (!(r ^= temp))
        {
            if (!(g ^= temp))
                if (!(b ^= temp))
                    ;
        }

        return retVal;
    }

    /// <summary>
    /// Returns 0 whenever the largest value is shared, e.g. MAX(1,1,0) is 0.
    /// </summary>
    public static float MAX(float r, float g, float b)
    {
        if (r > g && r > b) return r;
        if (g > r && g > b) return g;
        if (b > g && b > r) return b;
        return 0; // rgb equal
    }

    /// <summary>
    /// Returns 0 whenever the smallest value is shared, e.g. MIN(1,1,2) is 0.
    /// </summary>
    public static float MIN(float r, float g, float b)
    {
        if (r < g && r < b) return r;
        if (g < r && g < b) return g;
        if (b < r && b < g) return b;
        return 0; // rgb equal
    }

    /// <summary>
    /// Converts given r,g,b values to h,s,v values
    /// </summary>
    public static void RGBtoHSV(float r, float g, float b, out float h, out float s, out float v)
    {
        // Channels are 0–1; h comes out in degrees 0–360, s and v in 0–1. Example: (1,0.5,0) gives
        // delta 1, h = 0.5 * 60 = 30, s = 1, v = 1.
        float min, max, delta;

        min = Mathf.Min(r, g, b);
        max = Mathf.Max(r, g, b);
        v = max;

        delta = max - min;

        // Black returns h = 0 and s = 0 before any division by delta.
        if (!Mathf.Approximately(max, 0))
            s = delta / max;
        else
        {
            s = 0f;
            h = 0f;
            return;
        }

        if (delta == 0f)
        {
            h = 0f;
        }
        else if (r == max)
        {
            h = (g - b) / delta;
        }
        else if (g == max)
        {
            h = 2 + (b - r) / delta;
        }
        else
        {
            h = 4 + (r - g) / delta;
        }

        h = h * 60f;

        // The red branch goes negative when b > g: (1,0,0.5) gives -30, shifted to 330.
        if (h < 0f)
            h = h + 360f;
    }

    /// <summary>
    /// Converts given h,s,v values to r,g,b values
    /// </summary>
    public static void HSVtoRGB(out float r, out float g, out float b, float h, float s, float v)
    {
        // h is in degrees. Example: h=90, s=1, v=1 gives sector 1, f=0.5, p=0, q=0.5, so
        // (0.5,1,0).
        if (s == 0)
        {
            r = b = g = v;
            return;
        }

        h /= 60f;

        // i picks a 60-degree sector. Any value other than 0–4 takes the default branch.
        int i = Mathf.FloorToInt(h);
        float f = h - i;
        float p = v * (1f - s);
        float q = v * (1f - s * f);
        float t = v * (1f - s * (1f - f));

        switch (i)
        {
            case 0:
                r = v;
                g = t;
                b = p;

                break;
            case 1:
                r = q;
                g = v;
                b = p;
                break;
            case 2:
                r = p;
                g = v;
                b = t;
                break;
            case 3:
                r = p;
                g = q;
                b = v;
                break;
            case 4:
                r = t;
                g = p;
                b = v;
                break;
            default:
                r = v;
                g = p;
                b = q;
                break;
        }
    }
}
