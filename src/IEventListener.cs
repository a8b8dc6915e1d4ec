/// <summary>
/// Receives an event ID together with its event data.
/// </summary>
public interface IEventListener
{
	void OnIncomingEvent(Events eventID, EventData data);
}
