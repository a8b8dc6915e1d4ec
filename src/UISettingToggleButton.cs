/*
 * Flips Selected on each trigger and sends only the first configured event, carrying the new
 * value, instead of calling the base send.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( Image ) )]
public class UISettingToggleButton : EventTriggerButton
{
    public Color[] ToggleColours;
    public GameObject[] ToggleObjects;
    public bool Selected;

    Image _buttonImage = null;
    public Image ButtonImage 
    { 
        get 
        {
            if ( _buttonImage == null ) {
                _buttonImage = gameObject.GetComponent<Image>( );
            }

            return _buttonImage; 
        } 
    }

    protected override void Send( UnityEngine.EventSystems.BaseEventData data )
    {
        Selected = !Selected;
        
        // Needs at least one entry in eventsToSend, since only index 0 is read.
        Messenger.SendEvent( eventsToSend[0], new EventData( Selected ) );
    }
}
