/*
 * A StateMachine subtype that adds no members; its constructor is empty.
 */
using UnityEngine;

namespace States
{
    public class UIStateMachine : StateMachine
    {
        public UIStateMachine()
        {
            
        }
    }
}
