using System;
/// <summary>
/// UIMessage dictionary. Serialized class contains all possible UI messages.
/// </summary>
[Serializable]
public class UIMessagesDictionary : SerializedDictionary<Constants.UIMessages, string>
{
    /// <summary>
    /// Holds one string for each UI message key.
    /// </summary>
    public UIMessagesDictionary() { }
}
