/*
 * Shows the pause menu as a fading UI state. It activates the panel on entry and deactivates it on
 * exit, each time through a UIPanelManager fetched from the owner into a local variable.
 */
using UnityEngine;


namespace States
{
    class GameStateMenuPause : UIState
    {
        private UICanvasGroupFadeEffect effect;
        public GameStateMenuPause(StateID stateID, StateMachine owner)
            : base(stateID, owner) 
        {
            myPanelID = UIPanelManager.UIPanels.kGamePauseMenu;
        }

        public override void Enter()
        {
            SetFadeIn(true);
            // The fade-in is requested before base.Enter runs.
            base.Enter();
            UIPanelManager panelManager = owner.GetComponent<UIPanelManager>();
            panelManager.SetPanelActive(myPanelID, true);
            GameObject panel = panelManager.GetPanel(myPanelID)[0];
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Exit()
        {
            base.Exit();
            UIPanelManager panelManager = owner.GetComponent<UIPanelManager>();
            panelManager.SetPanelActive(myPanelID, false);
        }
    }
}
