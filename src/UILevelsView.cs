/*
 * Makes the Android back button on the levels screen send kMenuCancel through the messenger.
 */
using UnityEngine;

public class UILevelsView : MonoBehaviour
{
    public AndroidBackButton AndroidBackButton;

    // Use this for initialization
    void Start ()
    {
        AndroidBackButton.BackButtonAction =
            (arg) =>
            {
                Messenger.SendEvent(Events.kMenuCancel, null);
            };
    }	
}
