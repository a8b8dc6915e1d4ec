using UnityEngine;
using System;
/// <summary>
/// UI message behaviour path dictionary.
/// </summary>
[Serializable]
public class UIMessageBehaviourPathDictionary : SerializedDictionary<Constants.UIMessageBehaviours, string>
{
    /// <summary>
    /// Holds one path string for each message behaviour key.
    /// </summary>
    public UIMessageBehaviourPathDictionary() { }
}
