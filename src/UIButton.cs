/*
 * Base class for pointer buttons: a click calls the subclass's OnButtonActivate, and enter, exit
 * and down are accepted but do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class UIButton : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// Each subclass reports its own kind as an int.
    /// </summary>
    public abstract int ButtonType {get; }

	public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
	{}
	public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
	{}
	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{}

	public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
	{
		OnButtonActivate(eventData);
	}

	public abstract void OnButtonActivate(PointerEventData data);
}
