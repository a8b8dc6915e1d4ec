/*
 * Turns a Unity EventTrigger callback on this object into game-wide messages. Init, run from
 * Start, adds one entry to the required EventTrigger for the configured trigger type. When that
 * entry fires, the callback picks a handler by trigger type, and every handler forwards to Send.
 * Send broadcasts each configured event through Messenger, then kButtonPress, then reports
 * matching events to AnalyticsWrapper. Subclasses can override Init or Send, and the inspector
 * fields set which interaction is caught and what is sent.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// RequireComponent makes Unity add an EventTrigger when this behaviour is attached, so
/// GetComponent in Init finds one.
/// </summary>
[RequireComponent(typeof(EventTrigger))]
[Serializable]
public class EventTriggerButton : MonoBehaviour
{
  /// <summary>
  /// Read by Init when the entry is registered and read again inside the callback on every fire;
  /// the default catches a full click.
  /// </summary>
  [SerializeField]
  protected EventTriggerType triggerType = EventTriggerType.PointerClick;
  /// <summary>
  /// Sent in array order on every fire; an event listed twice is sent twice.
  /// </summary>
  [SerializeField]
  protected Events[] eventsToSend;

  void Start()
  {
    Init();
  }

  protected virtual void Init()
  {
    EventTrigger component = GetComponent<EventTrigger>();

    EventTrigger.Entry eventTriggerEntry = new EventTrigger.Entry();
    eventTriggerEntry.eventID = triggerType;
    // The lambda reads triggerType each time it fires and converts the data with as, which gives
    // null for data that is not a PointerEventData; Send does not read the data.
    eventTriggerEntry.callback.AddListener((data) => 
    {
      Action<PointerEventData> actionToSend = SwitchEventTriggerTypes(triggerType);

      actionToSend(data as PointerEventData);
    });

    if (!component.triggers.Contains(eventTriggerEntry))
    {
      component.triggers.Add(eventTriggerEntry);
    }
  }

  /// <summary>
  /// Example: eventsToSend {kShop, kGamePause} sends kShop, then kGamePause, then kButtonPress, and
  /// then calls ButtonTouchShop and ButtonTouchGamePause. Each Array.Exists check only asks whether
  /// an event is present, so each analytics call fires once however often its event is listed.
  /// </summary>
  protected virtual void Send(BaseEventData data)
  {
    for (int i = 0; i < eventsToSend.Length; i++)
    {
      // No EventData is passed, so listeners receive null data.
      Messenger.SendEvent(eventsToSend[i]);
    }

    // Everytime a event is send through here, send this special kButtonPress event
    Messenger.SendEvent(Events.kButtonPress);

    /* Call Analytics according to the event that has been sent from this button */
    if (Array.Exists(eventsToSend, elem => elem == Events.kGameLose))
    {
      AnalyticsWrapper.ButtonTouchSkip();
    }

    if (Array.Exists(eventsToSend, elem => elem == Events.kFailedAndRetry))
    {
      AnalyticsWrapper.ButtonTouchRetry();
    }

    if (Array.Exists(eventsToSend, elem => elem == Events.kLevelNext))
    {
      AnalyticsWrapper.ButtonTouchNext();
    }

    if (Array.Exists(eventsToSend, elem => elem == Events.kDailyPrize))
    {
      AnalyticsWrapper.ButtonTouchDailyPrize();
    }

    if (Array.Exists(eventsToSend, elem => elem == Events.kShop))
    {
      AnalyticsWrapper.ButtonTouchShop();
    }

    if (Array.Exists(eventsToSend, elem => elem == Events.kGamePause))
    {
      AnalyticsWrapper.ButtonTouchGamePause();
    }

    if (Array.Exists(eventsToSend, elem => elem == Events.kLeaderboardOpen))
    {
      AnalyticsWrapper.ButtonTouchLeaderboards();
    }

    if (Array.Exists(eventsToSend, elem => elem == Events.kHelpRequested))
    {
      AnalyticsWrapper.ButtonTouchHelp();
    }

    if (Array.Exists(eventsToSend, elem => elem == Events.kGameCancel))
    {
      AnalyticsWrapper.ButtonTouchHome();
    }
  }

  /// <summary>
  /// Handlers declared with BaseEventData still convert to Action&lt;PointerEventData&gt;, because
  /// a method group conversion accepts a less derived parameter type. A type without a case logs a
  /// warning and gives null.
  /// </summary>
  private Action<PointerEventData> SwitchEventTriggerTypes(EventTriggerType eventTrigger)
  {
    switch (eventTrigger)
    {
      case EventTriggerType.PointerEnter : { return OnPointerEnterDelegate; }
      case EventTriggerType.PointerExit : { return OnPointerExitDelegate; }
      case EventTriggerType.PointerDown: { return OnPointerDownDelegate; }
      case EventTriggerType.PointerUp: { return OnPointerUpDelegate; }
      case EventTriggerType.PointerClick: { return OnPointerClickDelegate; }
      case EventTriggerType.Drag: { return OnDragDelegate; }
      case EventTriggerType.Drop: { return OnDropDelegate; }
      case EventTriggerType.Scroll: { return OnScrollDelegate; }
      case EventTriggerType.UpdateSelected: { return OnUpdateSelectedDelegate; }
      case EventTriggerType.Select: { return OnSelectDelegate; }
      case EventTriggerType.Deselect: { return OnDeselectDelegate; }
      case EventTriggerType.Move: { return OnMoveDelegate; }
      case EventTriggerType.InitializePotentialDrag: { return OnInitializePotentialDragDelegate; }
      case EventTriggerType.BeginDrag: { return OnBeginDragDelegate; }
      case EventTriggerType.EndDrag: { return OnEndDragDelegate; }
      case EventTriggerType.Submit: { return OnSubmitDelegate; }
      case EventTriggerType.Cancel: { return OnCancelDelegate; }

      default :
      {
        Debug.LogWarning("Returnng a null function pointer because no EventTriggerType \'"
          + eventTrigger.ToString() + "\' was found.");
        return null;
      }
    }
  }

  /// <summary>
  /// Each handler only calls Send; they differ in parameter type so each one matches its case in
  /// the switch above.
  /// </summary>
  private void OnBeginDragDelegate(PointerEventData data) { Send(data); }
  private void OnCancelDelegate(BaseEventData data) { Send(data); }
  private void OnDeselectDelegate(BaseEventData data) { Send(data); }
  private void OnDragDelegate(PointerEventData data) { Send(data); }
  private void OnDropDelegate(PointerEventData data) { Send(data); }
  private void OnEndDragDelegate(PointerEventData data) { Send(data); }
  private void OnInitializePotentialDragDelegate(PointerEventData data) { Send(data); }
  private void OnMoveDelegate(BaseEventData data) { Send(data); }
  private void OnPointerClickDelegate(PointerEventData data) { Send(data); }
  private void OnPointerDownDelegate(PointerEventData data) { Send(data); }
  private void OnPointerEnterDelegate(PointerEventData data) { Send(data); }
  private void OnPointerExitDelegate(PointerEventData data) { Send(data); }
  private void OnPointerUpDelegate(PointerEventData data) { Send(data); }
  private void OnScrollDelegate(PointerEventData data) { Send(data); }
  private void OnSelectDelegate(BaseEventData data) { Send(data); }
  private void OnSubmitDelegate(BaseEventData data) { Send(data); }
  private void OnUpdateSelectedDelegate(BaseEventData data) { Send(data); }
}
