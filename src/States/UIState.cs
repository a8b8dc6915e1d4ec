/*
 * Base for panel states with an optional fade-in. When SetFadeIn(true) has been called before
 * Enter, the panel manager's UITouchBlocker is enabled as opaque black. It then fades to clear
 * over duration (0.35 s by default) and is disabled. Exit disables the blocker and sets it back to
 * opaque for its next use.
 */
using UnityEngine;

namespace States
{
    public abstract class UIState : State
    {
        protected UIPanelManager.UIPanels myPanelID;
        /// <summary>
        /// Fetched on Enter, so subclasses can rely on it only after base.Enter.
        /// </summary>
        protected UIPanelManager panelManager;

        public UIPanelManager.UIPanels MyPanelID
        {
            get { return this.myPanelID; }
        }

        protected float duration = 0.35f;
        private float time = 0f;

        SimpleGraphic touchBlocker = null;

        private bool setTofadeIn = false;

        public UIState(StateID stateID, StateMachine owner)
            :base(stateID, owner)
        {
        }

        public void SetFadeIn(bool setTo)
        {
            setTofadeIn = setTo;
        }

        private void ActivateFade()
        {
            time = 0f;

            // The blocker reference stays after the fade, so Exit still disables it even when a
            // later Enter skips the fade.
            touchBlocker = panelManager.UITouchBlocker;

            if (touchBlocker != null)
            {
                touchBlocker.enabled = true;
                UpdateColour(0f);
            }
        }

        private void UpdateFade()
        {
            time += Time.deltaTime;
            time = Mathf.Clamp(time, 0f, duration);

            UpdateColour(time / duration);

            // The blocker is disabled only once time reaches duration, when alpha is 0.
            if (time >= duration && touchBlocker != null)
            {
                touchBlocker.enabled = false;
            }
        }

        public void UpdateColour(float norm)
        {
            if (touchBlocker != null)
            {
                var col = Color.black;
                col.a = 1f - norm;

                touchBlocker.color = col;
            }
        }


        public override void Enter()
        {
            base.Enter();

            panelManager = owner.GetComponent<UIPanelManager>();

            if (setTofadeIn)
            {
                ActivateFade();
            }
            
        }

        public override void Update()
        {
            base.Update();

            if (setTofadeIn)
            {
                UpdateFade();
            }
        }

        public override void Exit()
        {
            base.Exit();

            if (touchBlocker != null)
            {
                touchBlocker.enabled = false;
                UpdateColour(0f);
            }
        }
    }

}
