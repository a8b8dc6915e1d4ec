using UnityEngine;

namespace States
{
    /// <summary>
    /// A ball's own state: at rest (idle or ready at the launcher) the physics engine leaves it
    /// alone; launched, it moves freely.
    /// </summary>
    abstract class BallState : State
    {
        /// <summary>
        /// Fixed by each subclass: false for idle and ready, true for launched.
        /// </summary>
        private readonly bool inFlight;

        protected BallState(StateID stateID, StateMachine owner, bool inFlight)
            : base(stateID, owner)
        {
            this.inFlight = inFlight;
        }

        public override void Enter()
        {
            base.Enter();
            // The owner's object needs a Ball, or this throws.
            Rigidbody2D body = owner.GetComponent<Ball>().RigidBody;
            // Kinematic at rest so gravity and collisions leave the ball where it is.
            body.isKinematic = !inFlight;
            if (!inFlight)
            {
                // A kinematic body still moves by its velocity, so it is zeroed to hold the ball
                // still; launched states keep whatever velocity the body has.
                body.velocity = Vector2.zero;
            }
        }
    }

    class BallStateIdle : BallState
    {
        public BallStateIdle(StateID stateID, StateMachine owner) : base(stateID, owner, false) { }
    }

    class BallStateDefaultReady : BallState
    {
        public BallStateDefaultReady(StateID stateID, StateMachine owner) : base(stateID, owner, false) { }
    }

    class BallStateJokerReady : BallState
    {
        public BallStateJokerReady(StateID stateID, StateMachine owner) : base(stateID, owner, false) { }
    }

    class BallStateDefaultLaunched : BallState
    {
        public BallStateDefaultLaunched(StateID stateID, StateMachine owner) : base(stateID, owner, true) { }
    }

    class BallStateJokerLaunched : BallState
    {
        public BallStateJokerLaunched(StateID stateID, StateMachine owner) : base(stateID, owner, true) { }
    }
}
