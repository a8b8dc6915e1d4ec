/*
 * First half of a menu change: fades the owner's SimpleGraphic from clear to opaque black over
 * 0.25 s. It then hands off to the kGameMenuTransitionIn state, passing on the final state and
 * both panels. The active panel is turned off on exit, behind the black screen. The In state then
 * turns on the end panel before fading back.
 */
using UnityEngine;

namespace States
{
    public class GameStateMenuTransitionOut : State
    {
        float duration = 0.25f;

        StateID finalState;

        private UIPanelManager.UIPanels startPanel;
        private UIPanelManager.UIPanels endPanel;

        private float startTime;
        private float endTime;
        private float time = 0f;

        SimpleGraphic image = null;

        public GameStateMenuTransitionOut(StateID stateID, StateMachine owner)
            : base(stateID, owner)
        {
        }

        public override void Enter()
        {
            base.Enter();

            // Time restarts on each Enter, so the same state object can run the fade again.
            time = 0f;

            startTime = Time.time;
            endTime = startTime + duration;

            image = owner.GetComponent<SimpleGraphic>();

            if (image != null)
            {
                image.enabled = true;
                UpdateColour(0f);
            }
        }

        public void SetFinalState(StateID newState)
        {
            finalState = newState;
        }

        public void SetPanels(UIPanelManager.UIPanels startPanel, UIPanelManager.UIPanels endPanel)
        {
            this.startPanel = startPanel;
            this.endPanel = endPanel;
        }

        public void UpdateColour(float norm)
        {
            if (image != null)
            {
                var col = Color.black;
                // Alpha rises with progress, e.g. 0.1 s of 0.25 s gives alpha 0.4.
                col.a = norm;

                image.color = col;
            }
        }

        public override void Update()
        {
            base.Update();

            time += Time.deltaTime;
            time = Mathf.Clamp(time, 0f, duration);

            UpdateColour(time / duration);

            if (time >= duration)
            {
                owner.SetNextState(StateID.kGameMenuTransitionIn);

                // The state registered under kGameMenuTransitionIn must be a
                // GameStateMenuTransitionIn, or this cast throws.
                var tran = (GameStateMenuTransitionIn)owner.GetNextState();
                tran.SetFinalState(finalState);
                tran.SetPanels(startPanel, endPanel);
            }
        }

        public override void Exit()
        {
            base.Exit();

            var panelManager = owner.GetComponent<UIPanelManager>();

            panelManager.DisableActivePanel();
        }
    }
}
