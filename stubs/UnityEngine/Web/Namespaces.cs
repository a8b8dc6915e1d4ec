// Stand-in for the UnityEngine.Networking namespace (Unity package): imported by the game, nothing from it used yet.
// (UnityEngine.Advertisements and UnityEngine.Purchasing have their stand-ins in stubs/UnityAds and stubs/UnityPurchasing.)
namespace UnityEngine.Networking
{
    internal static class NetworkingMarker { }
}
