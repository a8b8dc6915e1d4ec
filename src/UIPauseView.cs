/*
 * Makes the Android back button on the pause screen resume the game via kGameResume.
 */
using UnityEngine;

public class UIPauseView : MonoBehaviour
{
    public AndroidBackButton AndroidBackButton;

    // Use this for initialization
    void Start () 
    {
        AndroidBackButton.BackButtonAction = (obj) => { Messenger.SendEvent(Events.kGameResume, null); };
    }
}
