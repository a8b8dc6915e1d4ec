namespace States
{
    /// <summary>
    /// No level is up: the launcher and its balls are parked.
    /// </summary>
    class GameStateIdle : State
    {
        public GameStateIdle(StateID stateID, StateMachine owner)
            : base(stateID, owner)
        {
        }

        public override void Enter()
        {
            base.Enter();
            owner.GetComponent<PotionaryGame>().RemoveLauncher();
        }
    }
}
