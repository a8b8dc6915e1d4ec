using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

// Encourage people to add extensions
public static class Helper
{
  public const float HALF_PI = Mathf.PI / 2f;
  public const float TWO_PI = Mathf.PI * 2f;

  public const string divider = ".";
  public const float drawZPosDifference = 0.05f;

  private static System.Random rng = new System.Random();

  public const string inspectorBreakerLine = "";

  public static float WorldToPixels
  {
    get
    {
      // Pixels per world unit for the orthographic main camera, whose size is half the view
      // height. For example, 1920 px high with size 5 gives 192 px per unit.
      return Screen.height * 0.5f / Camera.main.orthographicSize;
    }
  }

  public static float GetWorldPointsToPixels(float worldPoints)
  {
    return worldPoints * WorldToPixels;
  }

  public static float GetPixelsToWorldPoints(float pixels)
  {
    // At 192 px per unit, 384 pixels is 2 world units.
    return pixels / WorldToPixels;
  }

  [Serializable]
  public class SerializableDictionary<TK, TV> : ISerializationCallbackReceiver
  {
    protected Dictionary<TK, TV> _Dictionary;

    [SerializeField]
    private List<TK> _Keys;
    [SerializeField]
    private List<TV> _Values;

    void ISerializationCallbackReceiver.OnBeforeSerialize()
    {
      if (_Keys == null)
        return;

      if (_Values == null)
        return;

      // Pads values with defaults so every key has a value. Extra values beyond the keys are kept.
      while (_Keys.Count > _Values.Count)
        _Values.Add(default(TV));
    }
    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {
      _Dictionary = new Dictionary<TK, TV>();

      if (_Keys != null && _Values != null)
      {
        // Pairs entries up to the shorter list. Dictionary.Add throws on a duplicate key.
        for (int i = 0; i != Mathf.Min(_Keys.Count, _Values.Count); ++i)
          _Dictionary.Add(_Keys[i], _Values[i]);
      }
    }
  }

  public static float ConvertDrawIndexToDrawZ(int drawIndex)
  {
    // May need to error check when drawIndex is more than expected;
    if (drawIndex < 0)
      return 0f;

    // Each draw index steps z by -0.05: index 3 gives -0.15. Negative indices give 0, the same as
    // index 0.
    return drawIndex * -1f * drawZPosDifference;
  }

  /// <summary>
  /// In-place shuffle: each position n from the end swaps with a random k in [0, n]. Lists of 0 or
  /// 1 items are unchanged.
  /// </summary>
  public static void Shuffle<T>(this IList<T> list)
  {
    int n = list.Count;
    while (n > 1)
    {
      n--;
      int k = rng.Next(n + 1);
      var value = list[k];
      list[k] = list[n];
      list[n] = value;
    }
  }

  /// <summary>
  /// Shallow copy. Null in gives null out.
  /// </summary>
  public static Type[] DuplicateArray<Type>(Type[] toCopy)
  {
    if (toCopy != null)
    {
      List<Type> tempList = new List<Type>();
      tempList.AddRange(toCopy);

      return tempList.ToArray();
    }
    else
      return null;
  }

  /// <summary>
  /// Returns the 2D cross product of v1 and v2.  Actually just returns the z-axis
  /// value of what the 3D cross-product would be.  Useful for getting the turning
  /// direction from 2 vectors.
  /// </summary>
  /// <param name="v1">Any vector</param>
  /// <param name="v2">Has to be normalized</param>
  /// <returns></returns>
  public static float Cross2D(this Vector2 v, Vector2 v1, Vector2 v2)
  {
    // The extended vector v is not used; the result depends only on v1 and v2. For example, (1,0)
    // and (0,1) give 1.
    float cross = (v1.x * v2.y) - (v1.y * v2.x);
    return cross;
  }

  /// <summary>
  /// Returns the 2D cross product of v1 and v2.  Actually just returns the z-axis
  /// value of what the 3D cross-product would be.  Useful for getting the turning
  /// direction from 2 vectors.
  /// </summary>
  /// <param name="v2">Has to be normalized</param>
  /// <returns></returns>
  public static float Cross2D(this Vector2 v, Vector2 v2)
  {
    // Positive when v2 turns counter-clockwise from v, negative when clockwise, 0 when parallel.
    float cross = (v.x * v2.y) - (v.y * v2.x);
    return cross;
  }

  #region Enum Extensions

  /// <summary>
  /// Plain casts, so the value follows the enum's declared numbering.
  /// </summary>
  public static int ToInt(this ColourTypes enumValue)
  {
    return (int)enumValue;
  }

  public static int ToInt(this ProductSelectionFiller.ProductUnlockCategory enumValue)
  {
    return (int)enumValue;
  }

  public static int ToInt(this Constants.LevelSaveState enumValue)
  {
    return (int)enumValue;
  }

  public static int ToInt(this Constants.ProductSaveState enumValue)
  {
    return (int)enumValue;
  }

  public static int ToInt(this WheelElements enumValue)
  {
    return (int)enumValue;
  }

  public static int ToInt(this Events enumValue)
  {
    return (int)enumValue;
  }

  public static int ToInt(this UIPanelManager.UIPanels enumValue)
  {
    return (int)enumValue;
  }

  public static int ToInt(this ScreenCage.Walls enumValue)
  {
    return (int)enumValue;
  }

  public static int ToInt(this Constants.MementoType enumValue)
  {
    return (int)enumValue;
  }
  #endregion

  #region List Extensions

  // Return index of last element
  public static int LastIndex<T>(this List<T> list)
  {
    // Returns 0 for null or empty as well as for one element, so check Count before using the
    // result as an index.
    if (list == null || list.Count == 0)
    {
      return 0;
    }
    else
      return list.Count - 1;
  }

  public static T GetFirstMember<T>(this List<T> list)
  {
    if (list == null || list.Count == 0)
    {
      // A default(T) result cannot be told apart from a stored default value.
      return default(T);
    }
    else
      return list[0];
  }

  public static T GetLastMember<T>(this List<T> list)
  {
    if (list == null || list.Count == 0)
    {
      return default(T);
    }
    else
      return list[list.Count - 1];
  }

  public static void RemoveLastMember<T>(this List<T> list)
  {
    // Does nothing on null or empty.
    if (list == null || list.Count == 0)
    {
      return;
    }

    list.RemoveAt(list.Count - 1);
  }

  #endregion

  #region IList Extensions

  public static int GetLastIndex(this IList list)
  {
    // Returns 0 for null or empty, the same as for a single element.
    if (list == null || list.Count == 0)
    {
      return 0;
    }
    else
      return list.Count - 1;
  }
  #endregion

  #region Int Extensions
  /// <summary>
  /// No range check; any int is cast, including values past kCount.
  /// </summary>
  public static Events ToEventID(this int enumValue)
  {
    return (Events)enumValue;
  }
  #endregion
}
