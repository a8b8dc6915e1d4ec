/*
 * Shows the level-selection menu as a fading UI state. Entry fills the panel from the game's level
 * assets, refreshes the star total when a score manager exists and activates the panel; exit hides
 * it again.
 */
using UnityEngine;


namespace States
{
    class GameStateLevelSelect : UIState
    {
        private UICanvasGroupFadeEffect effect;
        public GameStateLevelSelect(StateID stateID, StateMachine owner)
            : base(stateID, owner) 
        {

            myPanelID = UIPanelManager.UIPanels.kLevelMenu;
        }

        public override void Enter()
        {
            SetFadeIn(true);
            base.Enter();
            var filler = panelManager.GetComponentInChildren<LevelSelectionFiller>(true);
            // The panel is filled before it is activated, and passing true lets the lookup find
            // the filler even while its object is inactive.
            filler.PopulatePanelWithObjects(PotionaryGame.Get.LevelAssets);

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
            UIPanelManager panelManager = owner.GetComponent<UIPanelManager>();
            panelManager.SetPanelActive(myPanelID, false);
        }
    }

}
