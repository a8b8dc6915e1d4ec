/*
 * Shows the in-game HUD panel and registers the game's ball launcher with the panel manager. On
 * the first Update it may post a tap-to-start prompt, and on exit it clears messages and hides the
 * panel.
 */
using UnityEngine;


namespace States
{
    class GameStateMenuInGame : UIState
    {
        private bool inited;
        public GameStateMenuInGame(StateID stateID, StateMachine owner)
            : base(stateID, owner) 
        {
            myPanelID = UIPanelManager.UIPanels.kInGameMenu;
        }

        public override void Enter()
        {
            base.Enter();
            panelManager = owner.GetComponent<UIPanelManager>();
            panelManager.SetPanelActive(myPanelID, true);
            panelManager.RegisterBallLauncher(PotionaryGame.Get.Launcher);
        }

        public override void Update()
        {
            base.Update();

            // inited is only ever set here, so this check runs once for the life of this state
            // object, not on every Enter.
            if (!inited)
            {
                if (!PotionaryGame.IsFirstLaunchInlevel)
                {
                    panelManager.UpdateGameStateText(Constants.UIMessages.kTapToStart);
                }
                inited = true;
            }
        }

        public override void Exit()
        {
            base.Exit();
            panelManager.ClearMessages();
            panelManager.SetPanelActive(myPanelID, false);
        }
    }
}
