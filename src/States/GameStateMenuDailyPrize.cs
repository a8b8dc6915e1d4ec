/*
 * Shows the daily-prize panel with a fade-in, first refreshing the total star count when the panel
 * manager has a score manager, and hides the panel on exit.
 */
namespace States
{
    class GameStateMenuDailyPrize : UIState
    {
        private UICanvasGroupFadeEffect effect;
        public GameStateMenuDailyPrize(StateID stateID, StateMachine owner)
            : base(stateID, owner) 
        {
            myPanelID = UIPanelManager.UIPanels.kDailyPrize;
        }

        public override void Enter()
        {
            SetFadeIn(true);
            base.Enter();
            panelManager = owner.GetComponent<UIPanelManager>();
            if (panelManager.ScoreManager != null)
            {
                panelManager.ScoreManager.UpdateTotalStars();
            }
            panelManager.SetPanelActive(myPanelID, true);
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Exit()
        {
            base.Exit();
            // Exit uses the panelManager field that Enter assigns, so it relies on Enter having
            // run first.
            panelManager.SetPanelActive(myPanelID, false);
        }
    }
}
