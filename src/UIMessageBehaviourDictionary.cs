using UnityEngine;
using System;
/// <summary>
/// UI message behaviour dictionary.
/// </summary>
[Serializable]
public class UIMessageBehaviourDictionary : SerializedDictionary<Constants.UIMessageBehaviours, MessageScriptableObject>
{
    /// <summary>
    /// Holds one message asset for each message behaviour key.
    /// </summary>
    public UIMessageBehaviourDictionary() { }
}
