namespace States
{
  /// <summary>
  /// Every state that StateFactory can build. kNone stays the zero value, so a NextStateID that
  /// was never set reads as kNone.
  /// </summary>
  public enum StateID
  {
    kNone,
    kFail,
    kStartup,
    kGameMenuIdle,
    kTransitionIn,
    kPlay,
    kTransitionOut,
    kGameMenuMain,
    kGameMenuLevelSelect,
    kGameMenuPause,
    kGameMenuSuccess,
    kGameMenuFail,
    kGameMenuInGame,
    kGameMenuInterstitial,
    kGameMenuQuery,
    kGameMenuIAP,
    kGameMenuMessagePanel,
    kGameMenuShop,
    kBallStateIdle,
    kBallStateDefaultReady,
    kBallStateJokerReady,
    kBallStateDefaultLaunched,
    kBallStateJokerLaunched,
    kGameMenuDailyPrize,
    kGameMenuSettings,
    kGameMenuTransitionIn,
    kGameMenuTransitionOut,
    kGameMenuPowerup,
    kIdle
  }
}
