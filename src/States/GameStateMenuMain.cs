/*
 * Shows the main menu with a fade-in. Entry activates the panel, restarts its scale tweens,
 * refreshes the power-up, daily-prize and shop buttons and asks the announcement module for its
 * next announcement; exit turns off button effects and hides the panel.
 */
using System;
using UnityEngine;


namespace States
{
    class GameStateMenuMain : UIState
    {
        public GameStateMenuMain(StateID stateID, StateMachine owner)
            : base(stateID, owner) 
        {
            myPanelID = UIPanelManager.UIPanels.kMainMenu;
        }

        public override void Enter()
        {
            SetFadeIn(true);
            base.Enter();
            panelManager = owner.GetComponent<UIPanelManager>();
            panelManager.SetPanelActive(myPanelID, true);
            
            GameObject panel = panelManager.GetPanel(myPanelID)[0];
            var effects = panel.transform.GetComponentsInChildren<ScaleTweeningEffect>();

            Array.ForEach<ScaleTweeningEffect>(effects, elem =>
                {
                    elem.Init();
                    elem.Do();
                });

            


            // The power-up charge button is reset before it is updated from the current state.
            panelManager.ResetPowerUpChargeButton();
            panelManager.UpdatePowerUpChargeButton();
            panelManager.UpdateDailyPrizeButton();
            // The shop button is flagged only when the list of newly unlocked products exists and
            // holds at least one item; a null list counts as none.
            panelManager.UpdateShopButton((ProductManager.newlyUnlockedProducts != null && ProductManager.newlyUnlockedProducts.Count > 0));
            // The servers' announcements not shown yet follow one another over the main menu.
            AnnouncementModule.GetInstance().ShowNextAnnouncement();
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Exit()
        {
            base.Exit();
            panelManager.DisableButtonEffects();
            panelManager.SetPanelActive(myPanelID, false);
        }
    }
}
