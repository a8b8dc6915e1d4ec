/*
 * Pointer callbacks for press, release, click, hover enter and exit, and the start, movement and
 * end of a drag, each taking Unity's PointerEventData.
 */
using UnityEngine.EventSystems;

public interface ITouchEvents
{
    void OnPointerUp(PointerEventData eventData);
    void OnPointerDown(PointerEventData eventData);
    void OnPointerClick(PointerEventData eventData);
    void OnPointerEnter(PointerEventData eventData);
    void OnPointerExit(PointerEventData eventData);
    void OnBeginDrag(PointerEventData eventData);
    void OnEndDrag(PointerEventData eventData);
    void OnDrag(PointerEventData eventData);
}
