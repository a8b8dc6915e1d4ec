/*
 * Shows the in-app-purchase panel. Entry activates it, restarts every scale tween under it and
 * hands the product list cached by the IAP module to the panel's view; exit deactivates it.
 */
using System;
using UnityEngine;


namespace States
{
    class GameStateMenuIAP : UIState
    {
        public GameStateMenuIAP(StateID stateID, StateMachine owner)
            : base(stateID, owner)
        {
            myPanelID = UIPanelManager.UIPanels.kIAPPanel;

        }

        public override void Enter()
        {
            base.Enter();
            panelManager = owner.GetComponent<UIPanelManager>();
            panelManager.SetPanelActive(myPanelID, true);

            // Only the first object registered for this panel ID is used, and the lookup expects
            // at least one.
            GameObject panel = panelManager.GetPanel(myPanelID)[0];
            var effects = panel.transform.GetComponentsInChildren<ScaleTweeningEffect>();

            Array.ForEach<ScaleTweeningEffect>(effects, elem =>
                {
                    elem.Init();
                    elem.Do();
                });

            var view = panel.GetComponent<UIIapView>();
            // Setup reads the module's cached product info, so the view shows whatever was cached
            // at the moment the state is entered.
            view.Setup(com.fennenix.components.iap.UnityIAPModule.GetInstance().CachedProductInfo.Products);
            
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
