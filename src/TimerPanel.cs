/*
 * Counts down to DestinationTime once per second and writes the remaining days, hours, minutes and
 * seconds into a Text label, raising WhenTimerExpiredAction at zero. RefreshTimer computes the
 * remaining span, from ServerClock when RequireServerClockSync is set or else from the local
 * clock, and starts a repeating CountTimer invoke that does the per-second work. Until a span
 * exists the label holds a placeholder and the NotReady image stays on. The timer span is the
 * state the two invoked methods share.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class TimerPanel : MonoBehaviour {

	void Start () {
	}

	void OnEnable() {
		RefreshTimer();
	}

	void OnDisable() {
		CancelInvoke("CountTimer");
	}

	/// <summary>
	/// Pausing stops the countdown; resuming recomputes the span by polling RefreshTimer every 0.1
	/// s, because RefreshTimer cancels its own repeat only once it has set the span.
	/// </summary>
	void OnApplicationPause(bool pause) {
		if (!enabled) {
			return;
		}

		if (pause) {
			CancelInvoke("CountTimer");
		} else {
			InvokeRepeating("RefreshTimer", 0.1f, 0.1f);
		}
	}

	public void RefreshTimer() {
		CancelInvoke("CountTimer");
        Components.Label.text = "--.--.--";
		Components.NotReady.enabled = true;

		if (RequireServerClockSync) {
			if (ServerClock.GetInstance().IsSynced) {
				CancelInvoke("RefreshTimer");
	        	timer = DestinationTime - ServerClock.GetInstance().Now;
		        // The first tick runs at once, so a destination 10 seconds away shows 9
		        // immediately.
		        // The repeat is scheduled first, so a first tick that expires cancels it.
		        InvokeRepeating("CountTimer", 1.0f, 1.0f);
		        CountTimer();
				Components.NotReady.enabled = false;
			}
		} else {
			CancelInvoke("RefreshTimer");
            System.DateTime time = System.DateTime.Now;
            // Dropping the fractional second keeps the span whole, e.g. 12:00:05.730 becomes
            // 12:00:05.
            time = new System.DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
            timer = DestinationTime - time;
			InvokeRepeating("CountTimer", 1.0f, 1.0f);
			CountTimer();
			Components.NotReady.enabled = false;
		}
    }



    #region static_string_formatting
    /// <summary>
    /// Each part is shown when nonzero or when its zero flag is set, otherwise it is empty. For 2
    /// days with leading zeros, plurals and splitters on, Days gives "02 days:". Without leading
    /// zeros no space follows the number, e.g. "3hours". Counts of 0 or 1 stay singular, and
    /// Seconds never gets a splitter.
    /// </summary>
    string Days { get { return showDayZeros || timer.Days > 0 ? string.Format((showLeadingZeros ? "{0:00} " : "{0}") + dayString + "{1}" + (applySplitters ? splitterSymbol : string.Empty), timer.Days, (timer.Days > 1 && applyPluralToString ? "s" : string.Empty)) : string.Empty; } }
    string Hours { get { return showHourZeros || timer.Hours > 0 ? string.Format((showLeadingZeros ? "{0:00} " : "{0}") + hourString + "{1}" + (applySplitters ? splitterSymbol : string.Empty), timer.Hours, (timer.Hours > 1 && applyPluralToString ? "s" : string.Empty)) : string.Empty; } }
    string Minutes { get { return showMinuteZeros || timer.Minutes > 0 ? string.Format((showLeadingZeros ? "{0:00} " : "{0}") + minuteString + "{1}" + (applySplitters ? splitterSymbol : string.Empty), timer.Minutes, (timer.Minutes > 1 && applyPluralToString ? "s" : string.Empty)) : string.Empty; } }
    string Seconds { get { return showSecondZeros || timer.Seconds > 0 ? string.Format((showLeadingZeros ? "{0:00} " : "{0}") + secondString + "{1}", timer.Seconds, (timer.Seconds > 1 && applyPluralToString ? "s" : string.Empty)) : string.Empty; } }
    #endregion



    void CountTimer() {
        // Subtracting one second plus the leftover milliseconds snaps the span onto whole seconds,
        // e.g. 9.400 s minus 1.400 s leaves 8 s.
        timer = timer.Subtract(new TimeSpan(0,0,0,1, timer.Milliseconds));

        if (timer.Days > 0) {
			Components.Label.text = Days;	// only show days when at least one day remains
		} else {
            Components.Label.text = string.Format("{0} {1} {2} {3}", Days, Hours, Minutes, Seconds);
		}

		// Expiry is checked after the label is written, so the final value still displays before
		// the callback runs.
		if (timer.TotalSeconds <= 0) {
			CancelInvoke("CountTimer");
			if (WhenTimerExpiredAction != null) {
				WhenTimerExpiredAction();
			}
		}
    }

    public ComponentGroups Components;

    public bool RequireServerClockSync;
    public DateTime DestinationTime;
	public Action WhenTimerExpiredAction;

    [Serializable]
    public class ComponentGroups {
        public Text Label;
        public Image NotReady;
    }

	#region Internal Variables
	TimeSpan timer;

    [SerializeField]
    bool showDayZeros;
    [SerializeField]
    bool showHourZeros;
    [SerializeField]
    bool showMinuteZeros;
    [SerializeField]
    bool showSecondZeros;
	[SerializeField]
	bool applySplitters;
	[SerializeField]
	bool showLeadingZeros;

	[SerializeField]
	string dayString = "day";
	[SerializeField]
	string hourString = "hour";
	[SerializeField]
	string minuteString = "min";
	[SerializeField]
	string secondString = "sec";
	[SerializeField]
	bool applyPluralToString = true;

	[SerializeField]
	string splitterSymbol = ":";
	#endregion
}
