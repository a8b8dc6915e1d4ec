/*
 * Shows the shared message panel and turns its Ok, Yes and No button events into calls on the
 * panel's view. Enter activates the panel, subscribes to the three events and plays the scale
 * tweens; Exit hides the panel and drops the subscriptions. When one of the events arrives, the
 * matching action runs on each view in the panel group. A panel-hidden event carrying
 * stateToRestore is then sent for whoever switches state.
 */
using System;
using UnityEngine;


namespace States
{
    class GameStateMenuMessagePanel : UIState, IEventListener
    {
        /// <summary>
        /// This is the state carried in the panel-hidden event; the property below reads and writes
        /// this same field.
        /// </summary>
        public StateID stateToRestore;
        public GameStateMenuMessagePanel(StateID stateID, StateMachine owner)
            : base(stateID, owner) 
        {
            myPanelID = UIPanelManager.UIPanels.kMessagePanel;

        }


        public StateID StateToRestoreAfterHide
        {
            get
            {
                return stateToRestore;
            }
            set
            {
                stateToRestore = value;
            }
        }

        public bool DoNotRestorePreviousState
        {
            set;
            get;
        }

        public bool SwitchToGivenState
        {
            set;
            get;
        }
        public override void Enter()
        {
            base.Enter();
            panelManager = owner.GetComponent<UIPanelManager>();
            panelManager.SetPanelActive(myPanelID, true);
            // Subscriptions are added on each Enter and removed together in Exit, so they are
            // registered only while this state is active.
            Messenger.AddListener(this, Events.kMessagePanelOk);
            Messenger.AddListener(this, Events.kMessagePanelYes);
            Messenger.AddListener(this, Events.kMessagePanelNo);

            GameObject panel = panelManager.GetPanel(myPanelID)[0];
            var effects = panel.transform.GetComponentsInChildren<ScaleTweeningEffect>();

            Array.ForEach<ScaleTweeningEffect>(effects, elem =>
                {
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
            Messenger.RemoveListener(this);
        }

        public void OnIncomingEvent(Events eventID, EventData data)
        {
            panelManager = owner.GetComponent<UIPanelManager>();
            GameObject[] panel = panelManager.GetPanel(myPanelID);
            Array.ForEach<GameObject>(panel, elem =>
            {
                // Objects in the group without a UIMessagePanelView are skipped; the return leaves
                // only this lambda call, not the loop.
                UIMessagePanelView messagePanel = elem.GetComponent<UIMessagePanelView>();
                if (messagePanel == null)
                    return;
                switch (eventID)
                {
                    case Events.kMessagePanelNo:
                        {
                            messagePanel.InvokeNoButtonAction();
                            break;
                        }

                    case Events.kMessagePanelYes:
                        {
                            messagePanel.InvokeYesButtonAction();
                            break;
                        }

                    case Events.kMessagePanelOk:
                        {
                            messagePanel.InvokeOkButtonAction();
                            break;
                        }

                    default:
                        break;


                }
            });
            // Sent after any of the three events, once per event however many views ran, with
            // stateToRestore as its data.
            Messenger.SendEvent(Events.kMessagePanelHidden, new EventData(stateToRestore));
        }

    }
}
