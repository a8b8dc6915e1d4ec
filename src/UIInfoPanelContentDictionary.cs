using System;
using UnityEngine;

/// <summary>
/// UI info panel content dictionary.
/// </summary>
[Serializable]
public class UIInfoPanelContentDictionary : SerializedDictionary<PurchaseManager.PurchaseReturnCode, string>
{
    /// <summary>
    /// Holds one string for each purchase return code.
    /// </summary>
    public UIInfoPanelContentDictionary() { }
}
