namespace States
{
    /// <summary>
    /// A screen state with no panel. Once the game has settled it returns to the main menu when
    /// no level is up, or to the in-game menu when one is played; it stays blank while a level
    /// loads or unloads.
    /// </summary>
    class GameStateMenuIdle : UIState
    {
        public GameStateMenuIdle(StateID stateID, StateMachine owner)
            : base(stateID, owner)
        {
        }

        public override void Update()
        {
            base.Update();

            StateMachine game = PotionaryGame.Get.GetComponent<StateMachine>();
            if (game.GetNextState() != null)
            {
                return;
            }

            if (game.IsInState(StateID.kIdle))
            {
                owner.SetNextState(StateID.kGameMenuMain);
            }
            else if (game.IsInState(StateID.kPlay))
            {
                owner.SetNextState(StateID.kGameMenuInGame);
            }
        }
    }
}
