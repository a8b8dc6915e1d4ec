// Stand-in for PlayMaker (HutongGames.PlayMaker): the game imports its namespaces but uses nothing from them.
namespace HutongGames.PlayMaker
{
    internal static class PlayMakerMarker { }
}

namespace HutongGames.PlayMaker.Actions
{
    internal static class PlayMakerActionsMarker { }
}
