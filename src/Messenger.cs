/*
 * Static entry point over one shared EventMessenger. It converts Events to the integer ids
 * EventMessenger uses, and every caller in the process registers and broadcasts through that same
 * instance.
 */
using System;

using UnityEngine;

public class Messenger
{
  private static EventMessenger eventMessenger = new EventMessenger();

  public static void SendEvent(Events eventID, EventData data = null)
  {
    eventMessenger.SendEvent(eventID, data);
  }

	public static void AddListener(IEventListener listener, Events eventID)
	{
        eventMessenger.AddListener(listener, eventID.ToInt());
	}

	public static void AddListeners(IEventListener listener, Events[] eventIDs)
	{
    // I hate C# lambdas, so ugly
		Array.ForEach(eventIDs, (elem) => { AddListener(listener, elem); });
	}

  public static void RemoveListener(IEventListener listener, Events eventID)
  {
    eventMessenger.RemoveListener(listener, eventID.ToInt());
  }

  public static void RemoveListener(IEventListener listener)
  {
    eventMessenger.RemoveListener(listener);
  }

  public static void ClearEventMessenger()
  {
    eventMessenger.Clear();
  }
}
