/*
 * Checks how Messenger routes events. A listener records every event it receives, and each test
 * sends events and asserts which listener got which event and data.
 */
using System.Collections.Generic;
using Xunit;

public class MessengerTests : EngineTest
{
    class Listener : IEventListener
    {
        /// <summary>
        /// Holds each delivered event with its data, in arrival order.
        /// </summary>
        public readonly List<KeyValuePair<Events, EventData>> Received = new List<KeyValuePair<Events, EventData>>();

        public void OnIncomingEvent(Events eventID, EventData data)
        {
            Received.Add(new KeyValuePair<Events, EventData>(eventID, data));
        }
    }

    [Fact]
    public void ListenersGetTheEventsTheyJoinedWithTheirData()
    {
        var listener = new Listener();
        var other = new Listener();
        Messenger.AddListeners(listener, new[] { Events.kGameStart, Events.kLevelLoaded });
        Messenger.AddListener(other, Events.kLevelLoaded);

        // Only kGameStart is sent. `other` joined only kLevelLoaded, so it gets nothing, while
        // `listener` gets one entry carrying level index 4.
        Messenger.SendEvent(Events.kGameStart, new EventData(new LevelID(4, "Challenge")));

        Assert.Single(listener.Received);
        Assert.Equal(4, listener.Received[0].Value.GetData<LevelID>().levelIndex);
        Assert.Empty(other.Received);
    }

    [Fact]
    public void RemovedListenersGetNothing()
    {
        var listener = new Listener();
        var other = new Listener();
        Messenger.AddListeners(listener, new[] { Events.kGameStart, Events.kLevelLoaded });
        Messenger.AddListeners(other, new[] { Events.kGameStart, Events.kLevelLoaded });

        // Without an event, RemoveListener drops `listener` from everything. With an event, it
        // drops `other` only from kGameStart, so `other` still receives kLevelLoaded.
        Messenger.RemoveListener(listener);
        Messenger.RemoveListener(other, Events.kGameStart);
        Messenger.SendEvent(Events.kGameStart);
        Messenger.SendEvent(Events.kLevelLoaded);

        Assert.Empty(listener.Received);
        Assert.Equal(Events.kLevelLoaded, Assert.Single(other.Received).Key);
    }
}
