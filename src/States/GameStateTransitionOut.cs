using System.Collections.Generic;
using UnityEngine;

// State for transitioning the level out
namespace States
{
    /// <summary>
    /// Plays the level out, reversing any unfinished "Core Transition IN" when it is still running,
    /// and moves to NextStateID.
    /// </summary>
    class GameStateTransitionOut : State
    {
        private PotionaryGame ownerPanel;
        private CoreFactory coresParent;
        
        private List<HotTweener> tweensOut;
        private List<HotTweenerRigidBody2D> tweenOutRgd;
        
        private float stateLifeTime;
        private float startTime;

        private string transitionName = "Core Transition OUT";

        private bool level = true;
        private bool launcher = true;

        public GameStateTransitionOut(StateID stateID, StateMachine owner)
            : base(stateID, owner)
        {

        }

        public void SetObjectsToRemove(bool level, bool launcher)
        {
            this.level = level;
            this.launcher = launcher;
        }

        public override void Enter()
        {
            base.Enter();

            this.ownerPanel = owner.GetComponent<PotionaryGame>();
            this.coresParent = ownerPanel.GetComponentInChildren<CoreFactory>();

            if(level)
            {
                //We already told it we're playing and it might still be transitioning in (so we have to make it rewind).
                //We deactivate any other transition systems and reactive this one to conclude the transition.
                coresParent.SetCoreMovement(false);
                
                bool transitionConcluded = false;
                
                #region PLAYING
                //Starts the level transition OUT.
                List<HotTweener> transitionComponents = new List<HotTweener>();
                coresParent.GetComponentsInChildren<HotTweener>(transitionComponents);

                // An intro tween still running is reversed instead of starting the out tweens.
                var inCurrentTransition = transitionComponents.FindAll(x => x.TweenName == "Core Transition IN" && !x.IsTimeElapsed && x.enabled == true);

                //Have to make sure its not null and make sure there's at least one element in the collection.
                if (inCurrentTransition != null && inCurrentTransition.Count > 0)
                {
                    tweensOut = inCurrentTransition;

                    for (int i = 0; i < tweensOut.Count; ++i)
                    {
                        this.stateLifeTime = tweensOut[i].TweenDuration;
                        tweensOut[i].SetToReverseIfTweening();
                    }

                    // This return skips the out tweens and the physics shutdown.
                    if(launcher)
                        ownerPanel.RemoveLauncher();

                    startTime = Time.time;
                    return;
                }
                #endregion

                #region NOT-PLAYING
                //Find the transitions... overrides all transitions that are enabled.
                inCurrentTransition = transitionComponents.FindAll(x => x.TweenName == transitionName);

                if (inCurrentTransition != null && inCurrentTransition.Count > 0)
                {
                    tweensOut = inCurrentTransition;

                    for (int i = 0; i < tweensOut.Count; ++i)
                    {
                        // With several tweens the last one's duration sets stateLifeTime.
                        this.stateLifeTime = tweensOut[i].TweenDuration;
                        tweensOut[i].StartTween(true, true);
                    }

                    transitionConcluded = true;
                }

                // Rigidbody tweens, inactive children included, are used only when no HotTweener
                // matched.
                if (!transitionConcluded)
                {
                    var rgdTransitionBuffer = new List<HotTweenerRigidBody2D>();
                    coresParent.GetComponentsInChildren<HotTweenerRigidBody2D>(true, rgdTransitionBuffer);

                    var foundRgdTransitions = rgdTransitionBuffer.FindAll(x => x.TweenName == transitionName);

                    if (foundRgdTransitions != null && foundRgdTransitions.Count > 0)
                    {
                        tweenOutRgd = foundRgdTransitions;

                        for (int i = 0; i < tweenOutRgd.Count; ++i)
                        {
                            this.stateLifeTime = tweenOutRgd[i].TweenDuration;
                            tweenOutRgd[i].StartTween(true, true);
                            transitionConcluded = true;
                        }
                    }
                }
                #endregion

                //Toggles the physics mechanisms for active objects in the level, so we don't have any conflicts with
                //physics properties and whatnot and allows us to change positions of objects without ending up in weird
                //situations.
                FunnelCore[] funnelCores = coresParent.GetComponentsInChildren<FunnelCore>();

                for (int i = 0; i < funnelCores.Length; i++)
                {
                    if (funnelCores[i].FunnelCorePhysics != null)
                        funnelCores[i].FunnelCorePhysics.Set(false);
                }

                BlockerConveyor[] blockerConveyors = coresParent.GetComponentsInChildren<BlockerConveyor>();

                for (int i = 0; i < blockerConveyors.Length; i++)
                {
                    //make sure to check for corePhysics. We dont want to end up with issues ignoring false variables.
                    if (blockerConveyors[i].CorePhysics != null)
                    {
                        blockerConveyors[i].CorePhysics.Set(false);
                    }
                    else if (blockerConveyors[i].ConveyorPhysics != null)
                    {
                        blockerConveyors[i].ConveyorPhysics.Set(false);
                    }
                }

                BlockerCore[] blockerCores = coresParent.GetComponentsInChildren<BlockerCore>();

                for (int i = 0; i < blockerCores.Length; i++)
                {
                    if (blockerCores[i].CorePhysics != null)
                        blockerCores[i].CorePhysics.Set(false);
                }
            }

            if(launcher)
                ownerPanel.RemoveLauncher();

            startTime = Time.time;
        }

        public override void Update()
        {
            base.Update();

            // The state leaves once stateLifeTime has passed and no tween is still running.
            if (startTime + stateLifeTime < Time.time)
            {
                //Makes sure that there isn't any unfinished transition tweens.
                HotTweener tween = tweensOut != null ? tweensOut.Find(x => x != null && !x.IsTimeElapsed) : null;
                HotTweenerRigidBody2D tweenRgd = tweenOutRgd != null ? tweenOutRgd.Find(x => x != null && !x.IsTimeElapsed) : null;
                
                if (tween == null && tweenRgd == null)
                {
                    owner.SetNextState(NextStateID);
                }
            }
        }

        public override void Exit()
        {
            if (level)
            {
                FunnelCore[] funnelCores = coresParent.GetComponentsInChildren<FunnelCore>();

                for (int i = 0; i < funnelCores.Length; i++)
                {
                    funnelCores[i].Set(false);
                }

                for (int i = 0; i < funnelCores.Length; i++)
                {
                    funnelCores[i].FunnelCoreGraphics.UpdateCircleCollections();
                }

                BlockerConveyor[] blockerConveyors = coresParent.GetComponentsInChildren<BlockerConveyor>();

                for (int i = 0; i < blockerConveyors.Length; i++)
                {
                    blockerConveyors[i].Set(false);
                }

                BlockerCore[] blockerCores = coresParent.GetComponentsInChildren<BlockerCore>();

                for (int i = 0; i < blockerCores.Length; i++)
                {
                    blockerCores[i].Set(false);
                }
                
                //Removes all the particle cores.
                coresParent.Clear();

                ownerPanel.Reset();
            }

            // Skipped when going straight into a new transition in.
            if(NextStateID != StateID.kTransitionIn)
                Messenger.SendEvent(Events.kLevelUnloaded);

            base.Exit();
        }
    }
}
