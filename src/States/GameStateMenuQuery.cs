/*
 * Shows the "more balls" query panel with a ten-second countdown. Entry points the panel's
 * TimerPanel at a time ten seconds ahead and sets QueryFail as its expiry action; QueryFail sends
 * a game-lose event. Exit hides the panel.
 */
using System;
using UnityEngine;


namespace States
{
    class GameStateMenuQuery : UIState
    {
        public GameStateMenuQuery(StateID stateID, StateMachine owner)
            : base(stateID, owner) 
        {
           myPanelID = UIPanelManager.UIPanels.kGameMoreBallMenu; 
        }

        public override void Enter()
        {
            base.Enter();
            panelManager = owner.GetComponent<UIPanelManager>();

            DateTime DateNow = DateTime.Now;
            // Rebuilding the time from its parts drops the fraction of a second, so 12:00:05.730
            // becomes 12:00:05 and the target becomes 12:00:15.
            DateNow = new DateTime(DateNow.Year, DateNow.Month, DateNow.Day, DateNow.Hour, DateNow.Minute, DateNow.Second);
            DateNow = DateNow.AddSeconds(10);

            // Passing true lets the lookup find the timer while its panel is still inactive, since
            // the panel is only activated below.
            TimerPanel time = panelManager.GetComponentInChildren<TimerPanel>(true);
            time.DestinationTime = DateNow;
            time.WhenTimerExpiredAction = QueryFail;


            panelManager.SetPanelActive(myPanelID, true);

            GameObject panel = panelManager.GetPanel(myPanelID)[0];
            var effects = panel.transform.GetComponentsInChildren<ScaleTweeningEffect>();

            Array.ForEach<ScaleTweeningEffect>(effects, elem =>
            {
                elem.Init();
                elem.Do();
            });
        }

        void QuerySuccess()
        { 

        }

        void QueryFail()
        { 
            Messenger.SendEvent(Events.kGameLose, null);
            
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
