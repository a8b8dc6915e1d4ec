/*
 * Maps each wheel element to an integer index, with a lookup that reports -1 when no map exists.
 */
using System;
/// <summary>
/// Wheel element index dictionary.
/// </summary>
[Serializable]
public class WheelElementIndexing : SerializedDictionary<WheelElements, int>
{
    public WheelElementIndexing() { }

    /// <summary>
    /// Hides the base TryGetValue. When the map exists but lacks the key, Dictionary.TryGetValue
    /// overwrites the -1 with 0, so the return value, not index, signals a miss.
    /// </summary>
    public new bool TryGetValue(WheelElements circleEnum, out int index)
    {
        index = -1;
        return _Dictionary != null ? _Dictionary.TryGetValue(circleEnum, out index) : false;
    }
}
