/*
 * Finds an Events value by its name, using a table built once from each integer from 0 to kCount -
 * 1 cast to Events.
 */
using System.Collections.Generic;

public static class GetEnum
{
  // Temporary storage for all the events!
	public static readonly Dictionary<string, Events> eventsDictonary = new Dictionary<string, Events>();

  static GetEnum()
  {
    for (int event_index = 0; event_index < Events.kCount.ToInt(); ++event_index)
    {
      Events current_event = (Events)event_index;
      eventsDictonary.Add(current_event.ToString(), current_event);
    }  
  }

  public static bool Get(string enumName, out Events toReturn)
  {
    // An unknown or differently cased name gives false, and toReturn is left at its default.
    if (eventsDictonary.TryGetValue(enumName, out toReturn))
    {
      return true;
    }
    else
      return false;
  }
}
