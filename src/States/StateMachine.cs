/*
 * Runs one State at a time on a GameObject, starting in Awake from the ID chosen in the inspector.
 * Transitions are queued with SetNextState or SetPreviousState and applied at the start of the
 * next Update, before the current state's Update runs.
 */
using UnityEngine;

namespace States
{
  public class StateMachine : MonoBehaviour
  {
    [SerializeField]
    private StateID m_startingState;
    private State previousState;
    private State currentState;
    private State nextState;

    public StateID CurrentStateID
    {
      get { return currentState.StateID; }
    }

    void Awake()
    {
      currentState = StateFactory.GetState(m_startingState, this);
      currentState.Enter();
    }

    void Update()
    {
      // Owner is tested with Unity's object truth check, so a state whose machine was destroyed is
      // not entered.
      if (nextState != null && nextState.Owner)
      {
        ChangeState(nextState);
      }

      if (currentState != null)
      {
        currentState.Update();
      }
    }

    public void SetNextState(StateID stateType, bool fadeTo = false)
    {
      if (fadeTo)
      {
        // With fadeTo, only states that are UIState get queued; for any other ID, nothing changes.
        UIState uiState = StateFactory.GetState(stateType, this) as UIState;
        if (uiState != null)
        {
          uiState.SetFadeIn(fadeTo);
          SetNextState(uiState, false);
        }
      }
      else
      {
        SetNextState(StateFactory.GetState(stateType, this), false);
      }
    }

    public void SetNextState(State state, bool fadeTo = false)
    {
      nextState = state;
    }

    public void SetPreviousState()
    {
      // Only one step of history is kept, because every ChangeState overwrites previousState.
      nextState = previousState;
    }

    public State GetNextState()
    {
      return nextState;
    }

    public bool IsInState(StateID stateType)
    {
      if (currentState != null)
      {
        return currentState.StateID == stateType;
      }

      return false;
    }

    public void ChangeState(StateID stateType)
    {
      ChangeState(StateFactory.GetState(stateType, this));
    }

    public void ChangeState(State state)
    {
      // The fields are set before Exit and Enter run, so a transition a state queues inside Enter
      // is kept rather than cleared.
      previousState = currentState;
      currentState = state;
      nextState = null;

      previousState.Exit();
      currentState.Enter();
    }
  }
}
