/*
 * Shows the ad interstitial panel and attaches a reward to its reward button. SetReward stores the
 * reward, and Enter, after activating the panel, gives it to the first UIRewardButton it finds.
 * SetReward must therefore come before Enter for the reward to reach the button.
 */
using UnityEngine;


namespace States
{
    class GameStateMenuInterstitial : UIState
    {
        GameObject[] interstitialPanelGroup;
        IReward reward;
        public GameStateMenuInterstitial(StateID stateID, StateMachine owner)
            : base(stateID, owner) 
        {
            myPanelID = UIPanelManager.UIPanels.kGameAdInterstitialPane;
        }

        public void SetReward(IReward reward)
        {
            this.reward = reward;
        }

        public override void Enter()
        {
            base.Enter();
            panelManager = owner.GetComponent<UIPanelManager>();
            panelManager.SetPanelActive(myPanelID, true);
            interstitialPanelGroup = panelManager.GetPanel(myPanelID);

            UIRewardButton button = null;
            // Scans the panel group in order and stops at the first object that has any reward
            // button, taking that object's first one. With three objects where only the second has
            // buttons, the loop ends after checking two.
            for(int i = 0; interstitialPanelGroup.Length > i && button == null; i++)
            {
                var buttons = interstitialPanelGroup[i].GetComponentsInChildren<UIRewardButton>();
                if(buttons.Length > 0)
                    button = buttons[0];
            }
            if (button != null)
                button.DataToSend = reward;
            else
                return;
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
