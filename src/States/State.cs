/*
 * Base state holding an ID and its owning StateMachine. Enter, Update and Exit do nothing unless
 * overridden; StateMachine calls Exit on the old state, then Enter on the new one, then Update
 * each frame.
 */
namespace States
{
  public class State
  {
    private StateID stateID;
    private StateID nextStateID;
    protected StateMachine owner;

    public State(StateID stateID, StateMachine owner)
    {
      this.stateID = stateID;
      this.owner = owner;
    }

    public StateID StateID
    {
      get { return stateID; }
    }

    public StateMachine Owner
    {
      get { return owner; }
    }

    public StateID NextStateID
    {
      get { return nextStateID; }

      set { nextStateID = value; }
    }

    public virtual void Enter() { }

    public virtual void Update() { }

    public virtual void Exit() { }
  }
}
