/*
 * Builds a fresh state object for a StateID, bound to the given StateMachine. Each call constructs
 * a new instance, so a state keeps no fields from one visit to the next. StateMachine calls this
 * from Awake, SetNextState and ChangeState.
 */
namespace States
{
  public static class StateFactory
  {
    /// <summary>
    /// Game menu states and ball states come from the same switch. The owner is passed to every
    /// constructor so the state can reach the machine that runs it.
    /// </summary>
    public static State GetState(StateID stateID, StateMachine owner)
    {
      switch (stateID)
      {
        // kFail maps to the base State, whose Enter, Update and Exit do nothing.
        case StateID.kFail: { return new State(stateID, owner); }
        case StateID.kStartup: { return new GameStateStartup(stateID, owner); }
        case StateID.kGameMenuIdle: { return new GameStateMenuIdle(stateID, owner); }
        case StateID.kTransitionIn: { return new GameStateTransitionIn(stateID, owner); }
        case StateID.kPlay: { return new GameStatePlay(stateID, owner); }
        case StateID.kTransitionOut: { return new GameStateTransitionOut(stateID, owner); }
        case StateID.kGameMenuMain: { return new GameStateMenuMain(stateID, owner); }
        case StateID.kGameMenuLevelSelect: { return new GameStateLevelSelect(stateID, owner); }
        case StateID.kGameMenuPause: { return new GameStateMenuPause(stateID, owner); }
        case StateID.kGameMenuSuccess: { return new GameStateMenuSuccess(stateID, owner); }
        case StateID.kGameMenuFail: { return new GameStateMenuFail(stateID, owner); }
        case StateID.kGameMenuInGame: { return new GameStateMenuInGame(stateID, owner); }
        case StateID.kGameMenuInterstitial: { return new GameStateMenuInterstitial(stateID, owner); }
        case StateID.kGameMenuQuery: { return new GameStateMenuQuery(stateID, owner); }
        case StateID.kGameMenuIAP: { return new GameStateMenuIAP(stateID, owner); }
        case StateID.kGameMenuMessagePanel: { return new GameStateMenuMessagePanel(stateID, owner); }
        case StateID.kGameMenuShop: { return new GameStateMenuShop(stateID, owner); }
        case StateID.kBallStateIdle: { return new BallStateIdle(stateID, owner); }
        case StateID.kBallStateDefaultReady: { return new BallStateDefaultReady(stateID, owner); }
        case StateID.kBallStateJokerReady: { return new BallStateJokerReady(stateID, owner); }
        case StateID.kBallStateDefaultLaunched: { return new BallStateDefaultLaunched(stateID, owner); }
        case StateID.kBallStateJokerLaunched: { return new BallStateJokerLaunched(stateID, owner); }
        case StateID.kGameMenuDailyPrize: { return new GameStateMenuDailyPrize(stateID, owner); }
        case StateID.kGameMenuSettings: { return new GameStateMenuSettings(stateID, owner); }
        case StateID.kGameMenuTransitionIn: { return new GameStateMenuTransitionIn(stateID, owner); }
        case StateID.kGameMenuTransitionOut: { return new GameStateMenuTransitionOut(stateID, owner); }
        case StateID.kGameMenuPowerup: { return new GameStateMenuPowerups(stateID, owner); }
        case StateID.kIdle: { return new GameStateIdle(stateID, owner); }

        // An unmapped ID gives null. SetNextState then leaves no pending state, because Update
        // skips a null nextState, and the fade path queues nothing because the UIState cast fails.
        default: { return null; }
      }
    }
  }
}
