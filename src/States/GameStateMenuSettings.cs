/*
 * Shows the settings panel and, while it is active, listens for the background colour, music,
 * sound effect and notification toggle events. Each of these events refreshes the settings view
 * and reloads and applies the saved audio settings.
 */
using System;
using UnityEngine;


namespace States
{
    class GameStateMenuSettings : UIState, IEventListener
    {
        /// <summary>
        /// One list serves both for subscribing in Enter and for filtering in OnIncomingEvent, so
        /// an event added here is covered in both places.
        /// </summary>
        static readonly Events[] myEvents = { Events.kChangeBackgroundColour, Events.kToggleBGM, Events.kToggleSFX, Events.kToggleNotifications };
        private UISettingsView view;
        private UICanvasGroupFadeEffect effect;
        public GameStateMenuSettings(StateID stateID, StateMachine owner) 
            : base(stateID, owner) 
        {
            myPanelID = UIPanelManager.UIPanels.kSettings;
        }

        public override void Enter()
        {
            base.Enter();
            panelManager = owner.GetComponent<UIPanelManager>();
            panelManager.SetPanelActive(myPanelID, true);
            GameObject panel = panelManager.GetPanel(myPanelID)[0];
            view = panel.GetComponent<UISettingsView>();
            Messenger.AddListeners(this, myEvents);
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Exit()
        {
            base.Exit();
            panelManager.SetPanelActive(myPanelID, false);
            Messenger.RemoveListener(this);
        }

        public void OnIncomingEvent(Events eventID, EventData data)
        {
            if (Array.Exists(myEvents, elem => { return elem == eventID; }) == false)
                return;

            // view is assigned in Enter, so events are expected only after Enter. Audio is
            // reapplied for every listed event, including the colour change.
            view.RefreshUI();

            GameSettings settings = GameSettings.Load();
            settings.ApplyAudio();
        }
    }
}
