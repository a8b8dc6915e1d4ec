/*
 * Shows the power-ups panel. Entry activates it, passes the panel manager to the panel's
 * UIPowerupsView and plays every scale tween under it; exit deactivates the panel.
 */
using System;
using UnityEngine;


namespace States
{
    class GameStateMenuPowerups : UIState
    {
        public GameStateMenuPowerups(StateID stateID, StateMachine owner) 
            : base(stateID, owner) 
        {
            myPanelID = UIPanelManager.UIPanels.kPowerups;
        }

        public override void Enter()
        {
            base.Enter();
            panelManager = owner.GetComponent<UIPanelManager>();
            panelManager.SetPanelActive(myPanelID, true);  
            var panel = panelManager.GetPanel(myPanelID)[0];
            var powerupView = panel.GetComponent<UIPowerupsView>();
            // The view gets its manager on every Enter, replacing any earlier one.
            powerupView.PanelManager = panelManager;

            var effects = panel.transform.GetComponentsInChildren<ScaleTweeningEffect>();

            Array.ForEach<ScaleTweeningEffect>(effects, elem =>
                {
                    // Each tween is initialised before it is played, for every ScaleTweeningEffect
                    // found under the panel.
                    elem.Init();
                    elem.Do();
                });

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
