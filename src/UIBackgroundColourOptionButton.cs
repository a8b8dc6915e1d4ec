/*
 * A colour-choice button: selecting it marks it selected, clears the selected flag on its listed
 * peers, and broadcasts its colour through the messenger.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIBackgroundColourOptionButton : EventTriggerButton {

	public Color TargetColour;
	public UIBackgroundColourOptionButton[] Others;
	public bool Selected = false;
    private Image _buttonImage;

    /// <summary>
    /// Looks up the Image once and caches it for later calls.
    /// </summary>
    public Image ButtonImage
    {
        get
        {
            if (_buttonImage == null)
            {
                _buttonImage = gameObject.GetComponent<Image>();
            }
            return _buttonImage;

        }
    }

	protected override void Send(UnityEngine.EventSystems.BaseEventData data)
	{
		Selected = true;
		// Array.ForEach throws on a null Others array. If Others contains this button, this button
		// ends up deselected.
		Array.ForEach(Others, (UIBackgroundColourOptionButton elem) =>
			{
				elem.Selected = false;
			});
		Messenger.SendEvent(Events.kChangeBackgroundColour, new EventData(TargetColour));
	}
}
