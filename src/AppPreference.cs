using UnityEngine;

/// <summary>
/// The app's settings asset: where contents updates are fetched from, the link that the
/// connectivity check asks, whose answer must have FENNENIX as its first '*'-separated part, and
/// the server clock's link.
/// </summary>
public class AppPreference : ScriptableObject
{
    /// <summary>
    /// Base address without a trailing slash; the platform folder and file names are added.
    /// </summary>
    public string ContentsServerAddress;

    public string CICRESLink;

    public string ServerClockLink;
}
