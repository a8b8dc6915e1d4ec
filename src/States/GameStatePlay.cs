namespace States
{
    /// <summary>
    /// The level is played. Entering it starts the level (or the demo); after each shot ends it
    /// checks for the win, every target filled, and for the loss, no shot left.
    /// </summary>
    class GameStatePlay : State, IEventListener
    {
        static readonly Events[] myEvents = { Events.kFunnelHitSuccess, Events.kFunnelHitFail };

        private PotionaryGame game;
        private bool shotEnded;

        public GameStatePlay(StateID stateID, StateMachine owner)
            : base(stateID, owner)
        {
        }

        public override void Enter()
        {
            base.Enter();
            game = owner.GetComponent<PotionaryGame>();
            LevelID levelID = new LevelID(game.Level.Index, game.Level.GameMode);

            Messenger.AddListeners(this, myEvents);
            Messenger.SendEvent(Events.kLevelStarted, new EventData(levelID));

            if (game.DemoMode)
            {
                DemoController demo = DemoController.GetInstance();
                demo.Init();
                demo.ShowDemo();
            }
            else
            {
                UIHelpView.CheckLevelHelp(levelID);
            }
        }

        public override void Update()
        {
            base.Update();

            // Checked a frame after the shot ended, once the ball is back with the launcher.
            if (shotEnded)
            {
                shotEnded = false;
                if (game.RemainingTargetCount <= 0)
                {
                    Messenger.SendEvent(Events.kGameWin);
                }
                else if (game.Launcher.IsPoolEmpty)
                {
                    Messenger.SendEvent(Events.kGameTryLose);
                }
            }
        }

        public override void Exit()
        {
            Messenger.RemoveListener(this);
            base.Exit();
        }

        public void OnIncomingEvent(Events eventID, EventData data)
        {
            shotEnded = true;
        }
    }
}
