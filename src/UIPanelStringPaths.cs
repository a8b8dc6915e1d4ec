using System;
using System.Collections.Generic;
/// <summary>
/// UI panels dictionary.
/// </summary>
[Serializable]
public class UIPanelStringPaths : SerializedDictionary<UIPanelManager.UIPanels, List<string>>
{
    /// <summary>
    /// Each panel key maps to a list of path strings, so one panel can have several.
    /// </summary>
    public UIPanelStringPaths() { }
}
