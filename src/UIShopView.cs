/*
 * Sets the Android back button to send the cancel-and-return menu event.
 */
using UnityEngine;

public class UIShopView : MonoBehaviour
{
	public AndroidBackButton AndroidBackButton;

	void Start ()
	{
		AndroidBackButton.BackButtonAction = x => { Messenger.SendEvent ( Events.kMenuCancelReturn ); };
	}
}
