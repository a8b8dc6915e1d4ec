/*
 * Acts as a checkbox whose checked state is whether CheckerObject is active. ToggleChecker flips
 * it unless Disabled and reports the new value to the listener; ResetChecker clears it without
 * notifying.
 */
using UnityEngine;

public class UICheckerEffect : MonoBehaviour 
{
    public GameObject CheckerObject;
    public System.Action<bool> OnToggleCheckerEvent;

    public bool Disabled 
    { 
        get 
        ;
        set; 
    }

    public bool IsChecked 
    { 
        get 
        { 
            // Reads activeInHierarchy, so this is false whenever a parent is inactive, even if
            // CheckerObject itself is active.
            return CheckerObject.activeInHierarchy; 
        } 
        private set 
        { 
            CheckerObject.SetActive( value ); 
        }
    }
	
	void Start() 
    {
	
	}

    public void ResetChecker()
    {
        IsChecked = false;
    }

    public void ToggleChecker()
    {
        if( Disabled ) return;
        IsChecked = !IsChecked;

        if( OnToggleCheckerEvent != null )
        {
            OnToggleCheckerEvent( IsChecked );
        }
    }
}
