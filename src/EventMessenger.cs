using System;
using System.Collections.Generic;

/// <summary>
/// Routes events to listeners. eventRecord is indexed by event ID. ListenerRecord keeps, for each
/// listener, the IDs it joined, so removing a listener from every event does not scan every list.
/// </summary>
public class EventMessenger
{
  // Events stored in directory with the corresponding Classes listening
  private List<List<IEventListener>> eventRecord;

  // Used to make removal easier (instead of looping through the entire directory)
  private Dictionary<IEventListener, List<int>> ListenerRecord;

  public EventMessenger()
  {
    // Initialise
    eventRecord = new List<List<IEventListener>>();
    ListenerRecord = new Dictionary<IEventListener, List<int>>();
  }

  public void SendEvent(Events eventID, EventData data = null)
  {
    // IDs nobody has listened to have no slot yet, so sending them does nothing.
    if (eventID < 0 || eventID.ToInt() >= eventRecord.Count)
    {
      return;
    }

    List<IEventListener> listensToEvent = eventRecord[eventID.ToInt()];

    List<IEventListener> tempList = new List<IEventListener>(listensToEvent.Count);

    // Make new list so it is iterating over a copy rather than the actual list, this allows the event listeners to be modified in here if needed
    foreach (IEventListener currentListener in listensToEvent)
    {
      tempList.Add(currentListener);
    }

    // A listener removed during dispatch still gets this event, because the copy was taken first.
    foreach (IEventListener currentListener in tempList)
    {
      currentListener.OnIncomingEvent(eventID, data);
    }
  }

  public void Clear()
  {
    eventRecord.Clear();

    ListenerRecord.Clear();
  }

  public void AddListener(IEventListener Listener, int eventID)
  {
    // Grows eventRecord until index eventID exists, filling any lower IDs with empty lists. For
    // example, a first add with ID 5 creates lists 0 to 5.
    for (int i = eventRecord.Count; i <= eventID; ++i)
    {
      eventRecord.Add(new List<IEventListener>());
    }

    List<IEventListener> listenerList = eventRecord[eventID];

    // Check if class listener is already in the list, which means the class is already listening to this event
    if (!listenerList.Contains(Listener))
    {
      listenerList.Add(Listener);

      // Check if this class has listened to any events before, if so, add to that list
      if (ListenerRecord.ContainsKey(Listener))
      {
        ListenerRecord[Listener].Add(eventID);
      }
      else // Create new list for first listened event
      {
        List<int> newList = new List<int>();
        newList.Add(eventID);
        ListenerRecord[Listener] = newList;
      }
    }
  }

  public void RemoveListener(IEventListener Listener, int eventID)
  {
    // Invalid to remove negative event
    if (eventID < 0 || eventID >= eventRecord.Count)
    {
      return;
    }

    // Get List of classes listening to that event
    List<IEventListener> listenerList = eventRecord[eventID];

    // A listener in an event list always has a ListenerRecord entry, since both are added
    // together. The entry stays, possibly empty, after its last event is removed.
    if (listenerList.Remove(Listener))
    {
      ListenerRecord[Listener].Remove(eventID);
    }
  }

  // Check ListenerRecord and go through each event and remove the Listener
  public void RemoveListener(IEventListener Listener)
  {
    if (ListenerRecord.ContainsKey(Listener))
    {
      List<int> Events = ListenerRecord[Listener];

      // Each call removes the last ID from this same list object, so the loop shrinks it to empty.
      while (Events.Count > 0 )
      {
        int lastElementIndex = Events.Count - 1;

        RemoveListener(Listener, Events[lastElementIndex]);
      }
    }
  }
}
