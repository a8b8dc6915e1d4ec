/*
 * Records a ball's timestamped event sequence, a count per event type and a history of colour
 * types. Counts only grow for event types that Init has added as keys. Events logged before Init,
 * or after Clear without a new Init, still enter the sequence but keep a count of zero.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class BallHistory {

    #region Properties

    [Serializable]
    public struct BallHistoryEvent{
        private float timeStamp;
        private Constants.BallRecordEvents eventType;
        public BallHistoryEvent(Constants.BallRecordEvents ballEventType) {
            timeStamp = Time.time;
            eventType = ballEventType;
        }
        public float TimeStamp { get { return timeStamp; } }
        public Constants.BallRecordEvents EventType { get { return eventType; } }
    }

    List<int> colourTypeHistory = new List<int>();
    List<BallHistoryEvent> eventSequence = new List<BallHistoryEvent>();


    //simple counter
    Dictionary<Constants.BallRecordEvents, int> ballRecord = new Dictionary<Constants.BallRecordEvents, int>();

    /// <summary>
    /// Reads -1 before any colour is set; setting appends to the history instead of overwriting.
    /// </summary>
    public int LastColourType { get { return (colourTypeHistory.Count > 0) ?
                 Helper.GetLastMember(colourTypeHistory) : -1; }
        set { colourTypeHistory.Add(value); }
    }

    #endregion

    public void IncrementEvent(Constants.BallRecordEvents ballEvent) {
        eventSequence.Add(new BallHistoryEvent(ballEvent));
        if (ballRecord.ContainsKey(ballEvent) == true) {
            ++ballRecord[ballEvent];
        }
    }

    public void Init() {
        
        // Dictionary.Add throws on an existing key, so Init must not run twice without a Clear
        // between the calls.
        for (int i = 0; i < ((byte)Constants.BallRecordEvents.kCOUNT); i++) {
            ballRecord.Add((Constants.BallRecordEvents)i, 0);
        }
    }

    public void Clear() {
        ballRecord.Clear();
        colourTypeHistory.Clear();
        eventSequence.Clear();
    }

    public int GetCondition(Constants.BallRecordEvents ballEvents) {
        int count = 0;
        if (ballRecord.TryGetValue(ballEvents, out count) == true) {
                return count;
        }
        return count;
    }

    public bool ConditionExistsBeforeCondition(Constants.BallRecordEvents preceededBy, Constants.BallRecordEvents originalCondition) {
        if (eventSequence == null || eventSequence.Count == 0) { return false; }
        int originalConditionIndex = eventSequence.FindIndex(x => x.EventType == originalCondition);
        if (originalConditionIndex == -1) { return false; }
        // The count argument limits the search to the first match of the original condition and
        // what comes before it. For events [A, B, A], asking whether B comes before A gives false,
        // because only index 0 is searched.
        int preceedingIndex = eventSequence.FindIndex(0, originalConditionIndex + 1, x => x.EventType == preceededBy);
        return (preceedingIndex > -1);
    }
}
