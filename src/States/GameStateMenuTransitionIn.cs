/*
 * Second half of a menu change: turns on the target panel, then fades the owner's black
 * SimpleGraphic from opaque to clear over 0.25 s. When the fade ends it moves to the stored final
 * state. GameStateMenuTransitionOut supplies the final state and panels through SetFinalState and
 * SetPanels.
 */
using UnityEngine;

namespace States
{
    public class GameStateMenuTransitionIn : State
    {
        float duration = 0.25f;

        StateID finalState;

        private UIPanelManager.UIPanels startPanel;
        private UIPanelManager.UIPanels endPanel;

        private float startTime;
        private float endTime;
        private float time = 0f;

        SimpleGraphic image = null;

        public GameStateMenuTransitionIn(StateID stateID, StateMachine owner)
            :base(stateID, owner)
        {
        }

        public override void Enter()
        {
            base.Enter();

            var panelManager = owner.GetComponent<UIPanelManager>();

            // The end panel is switched on before the fade starts.
            panelManager.SetPanelActive(endPanel, true);

            time = 0f;

            startTime = Time.time;
            endTime = startTime + duration;

            // Without a SimpleGraphic on the owner the timer still runs, with nothing drawn.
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
                // Alpha falls as progress rises, e.g. norm 0.5 gives alpha 0.5 and norm 1 gives
                // fully clear.
                col.a = 1f - norm;

                image.color = col;
            }
        }

        public override void Update()
        {
            base.Update();

            time += Time.deltaTime;
            // Clamping keeps time from passing duration, so norm never exceeds 1; e.g. 0.3 s
            // elapsed still ends at alpha 0.
            time = Mathf.Clamp(time, 0f, duration);

            UpdateColour(time / duration);

            if (time >= duration)
            {
                owner.SetNextState(finalState);
            }
        }

        public override void Exit()
        {
            base.Exit();
        }
    }
}
