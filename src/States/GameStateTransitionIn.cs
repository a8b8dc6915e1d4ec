/*
 * Brings a level's cores into view before play. Enter caches the game panel, its core factory and
 * the cores parent, schedules initialisation and starts every tween named "Core Transition IN",
 * looking first at HotTweener components on the cores parent itself and, only if none matched, at
 * HotTweenerRigidBody2D components among its children. The first Update initialises the level,
 * queue and launcher as flagged, opens the cores and turns their physics components off. Once the
 * tween time has passed it moves to the next state, defaulting to play, and Exit turns the physics
 * components back on and resumes core movement.
 */
using System.Collections.Generic;
using UnityEngine;

// State for transitioning the level in before play
namespace States
{
    class GameStateTransitionIn : State
    {
        /// <summary>
        /// Set by Enter and cleared by the first Update, so initialisation runs once per entry, in
        /// the frame after Enter rather than inside it.
        /// </summary>
        bool scheduleLevelLoad;
        
        private PotionaryGame ownerPanel;
        private CoreFactory coreManagement;
        
        private Transform coresParent;
        private HotTweener tweenIn;
        private HotTweenerRigidBody2D tweenInRgd;

        private float stateLifeTime;
        private float startTime;
        private bool transitionActivated;

        /// <summary>
        /// Only tweens whose TweenName equals this string exactly are started or waited on.
        /// </summary>
        private string transitionName = "Core Transition IN";

        /// <summary>
        /// These flags persist across entries until SetObjectsToInit changes them; all start as
        /// true.
        /// </summary>
        private bool level = true;
        private bool queue = true;
        private bool launcher = true;

        public GameStateTransitionIn(StateID stateID, StateMachine owner)
            : base(stateID, owner)
        {

        }

        public void SetObjectsToInit(bool level, bool queue, bool launcher)
        {
            this.level = level;
            this.queue = queue;
            this.launcher = launcher;
        }

        // schedule the loading of next level
        private void ScheduleInit()
        {
            scheduleLevelLoad = true;
        }

        //Works with many different individual transition objects (only those that are active).
        private void TransitionIn()
        {
            if(level)
            {
                var transitionBuffer = new List<HotTweener>();
                // GetComponents searches only the cores parent's own GameObject, whereas the
                // rigidbody search below covers its children, inactive ones included by the true
                // argument.
                coresParent.GetComponents(transitionBuffer);

                var foundTransitions = transitionBuffer.FindAll(x => x.TweenName == transitionName);

                for (int i = 0; i < foundTransitions.Count; ++i)
                {
                    HotTweener searchedTween = foundTransitions[i];
                    // With several matches, stateLifeTime and tweenIn end up holding the last
                    // match, so Update waits on that tween's duration and IsTimeElapsed only.
                    this.stateLifeTime = searchedTween.TweenDuration;

                    this.tweenIn = searchedTween;
                    tweenIn.StartTween(true, true);
                    transitionActivated = true;
                }

                // Rigidbody tweens are a fallback and are not started when any HotTweener matched.
                if (!transitionActivated)
                {
                    var rgdTransitionBuffer = new List<HotTweenerRigidBody2D>();
                    coresParent.GetComponentsInChildren<HotTweenerRigidBody2D>(true, rgdTransitionBuffer);

                    var foundRgdTransitions = rgdTransitionBuffer.FindAll(x => x.TweenName == transitionName);

                    for (int i = 0; i < foundRgdTransitions.Count; ++i)
                    {
                        this.tweenInRgd = foundRgdTransitions[i];
                        this.stateLifeTime = tweenInRgd.TweenDuration;

                        tweenInRgd.StartTween(true, true);
                        transitionActivated = true;
                    }
                }
            }
        }

        public override void Enter()
        {
            base.Enter();

            this.ownerPanel = owner.GetComponent<PotionaryGame>();
            this.coreManagement = ownerPanel.GetComponentInChildren<CoreFactory>();
            
            this.coresParent = coreManagement.CoresParent;

            ScheduleInit();

            // A new entry starts with no tween of the last one.
            transitionActivated = false;
            tweenIn = null;
            tweenInRgd = null;
            // With no tween found the lifetime stays 0, so Update can leave on the first frame
            // whose Time.time is later than startTime.
            stateLifeTime = 0;

            TransitionIn();

            // Set after the tweens start, so the wait is measured from entry.
            startTime = Time.time;
        }

        public override void Update()
        {
            base.Update();

            if (scheduleLevelLoad)
            {
                scheduleLevelLoad = false;

                if(level)
                {
                    // Runs before the second TransitionIn attempt, so tweens that only exist after
                    // level initialisation can still be found; the timer still counts from Enter,
                    // though.
                    ownerPanel.InitLevel();

                    //If this is true, then there are no transitions involved, so play the level
                    //immediately.
                    if(!transitionActivated)
                    {
                        TransitionIn();
                    }
                    

                    //Opens the cores for interaction.
                    FunnelCore[] funnelCores = coresParent.GetComponentsInChildren<FunnelCore>();

                    for (int i = 0; i < funnelCores.Length; i++)
                    {
                        funnelCores[i].Set(true);
                    }

                    //Have this called only when everything has enabled, because in enable doesn't
                    //give us the clearance to enable the polygons.
                    for (int i = 0; i < funnelCores.Length; i++)
                    {
                        funnelCores[i].FunnelCoreGraphics.UpdateCircleCollections();
                    }

                    BlockerConveyor[] blockerConveyors = coresParent.GetComponentsInChildren<BlockerConveyor>();

                    for (int i = 0; i < blockerConveyors.Length; i++)
                    {
                        blockerConveyors[i].Set(true);
                    }

                    BlockerCore[] blockerCores = coresParent.GetComponentsInChildren<BlockerCore>();

                    for (int i = 0; i < blockerCores.Length; i++)
                    {
                        blockerCores[i].Set(true);
                    }

                    //Toggles the physics mechanisms for active objects in the level, so we don't have any conflicts with
                    //physics properties and whatnot and allows us to change positions of objects without ending up in weird
                    //situations.
                    for (int i = 0; i < funnelCores.Length; i++)
                    {
                        // Every physics toggle is null-checked because a core may have no physics
                        // component.
                        if(funnelCores[i].FunnelCorePhysics != null)
                            funnelCores[i].FunnelCorePhysics.SetComponents(false);
                    }

                    for (int i = 0; i < blockerConveyors.Length; i++)
                    {
                        //make sure to check for corePhysics. We dont want to end up with issues ignoring false variables.
                        if(blockerConveyors[i].CorePhysics != null)
                        {
                            blockerConveyors[i].CorePhysics.SetComponents(false);
                        }
                        else if (blockerConveyors[i].ConveyorPhysics != null)
                        {
                            // Without CorePhysics the conveyor's own physics is used.
                            blockerConveyors[i].ConveyorPhysics.Set(false);

                            // Both the conveyor itself and its components are turned off here,
                            // while CorePhysics only has its components turned off.
                            blockerConveyors[i].ConveyorPhysics.SetComponents(false);
                        }
                    }
                    
                    for (int i = 0; i < blockerCores.Length; i++)
                    {
                        if (blockerCores[i].CorePhysics != null)
                            blockerCores[i].CorePhysics.SetComponents(false);
                    }
                }

                // Queue and launcher set-up run even when level is false.
                if(queue)
                    ownerPanel.InitQueue();

                if(launcher)
                    ownerPanel.InitLauncher();
            }

            // Example: startTime 10 and duration 1.5 means leaving on the first Update after
            // Time.time 11.5; when tweenIn is set, IsTimeElapsed must also be true, while
            // rigidbody tweens are waited on by time alone.
            if (startTime + stateLifeTime < Time.time)
            {
                if (tweenIn != null)
                {
                    if (tweenIn.IsTimeElapsed)
                    {
                        // kNone means nothing chose a follow-up state, so play is the default.
                        if (NextStateID == States.StateID.kNone)
                            owner.SetNextState(States.StateID.kPlay);
                        else
                            owner.SetNextState(NextStateID);
                    }
                }
                else
                {
                    if (NextStateID == States.StateID.kNone)
                        owner.SetNextState(States.StateID.kPlay);
                    else
                        owner.SetNextState(NextStateID);
                }
            }
        }

        public override void Exit()
        {
            base.Exit();
            // Undoes the physics shutdown from Update with the same CorePhysics then
            // ConveyorPhysics order; unlike Update it ignores the level flag and relies on
            // coresParent from Enter.
            FunnelCore[] funnelCores = coresParent.GetComponentsInChildren<FunnelCore>();

            for (int i = 0; i < funnelCores.Length; i++)
            {
                if (funnelCores[i].FunnelCorePhysics != null)
                    funnelCores[i].FunnelCorePhysics.SetComponents(true);
            }

            BlockerConveyor[] blockerConveyors = coresParent.GetComponentsInChildren<BlockerConveyor>();

            for (int i = 0; i < blockerConveyors.Length; i++)
            {
                //make sure to check for corePhysics. We dont want to end up with issues ignoring false variables.
                if (blockerConveyors[i].CorePhysics != null)
                {
                    blockerConveyors[i].CorePhysics.SetComponents(true);
                }
                else if (blockerConveyors[i].ConveyorPhysics != null)
                {
                    blockerConveyors[i].ConveyorPhysics.Set(true);

                    blockerConveyors[i].ConveyorPhysics.SetComponents(true);
                }
            }

            BlockerCore[] blockerCores = coresParent.GetComponentsInChildren<BlockerCore>();

            for (int i = 0; i < blockerCores.Length; i++)
            {
                if (blockerCores[i].CorePhysics != null)
                    blockerCores[i].CorePhysics.SetComponents(true);
            }

            // Core movement is resumed only on leaving, after physics is back on.
            coreManagement.SetCoreMovement(true);
        }
    }
}
