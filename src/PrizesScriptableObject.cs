/*
 * Asset that describes a prize wheel: weighted prizes, a mystery prize with its products, and an
 * optional yearly day-and-month window. AssertGivenTimeSpan checks that the window can be built
 * for the current year. GetStartDateTime and GetEndDateTime turn the window into concrete dates.
 * Each reads "now" from ServerClock when it is synced and falls back to the local clock otherwise.
 * When the window is invalid, both return "now".
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PrizesScriptableObject : ScriptableObject
{
    [Header ( "Unique Index must be set as file name." )]
    public int index;

    [Header ( "Force all Prizes to have an equal Win Prob. (will NOT change the given values). DISABLE for release)" )]
    public bool forceEqualProbs = false;

    public Prize mysteryPrize;

    public List<ProductScriptableObject> mysteryPrizeProducts;

    public int[] linkedPrizeProductIndices;

    [Header ( "Limit availability to a specific time span. Has Priority, if eligible" )]
    public bool forceUseDuringGivenTimeSpan = false;

    public int dayStart = 0;

    public int monthStart = 0;

    public int dayEnd = 0;

    public int monthEnd = 0;

    public bool endDateIsNextYear = false;

    [SerializeField]
    private string collectionName = string.Empty;

    [Header ( " " )]
    public List<Prize> prizes = new List<Prize> ();

    public bool AssertGivenTimeSpan
    {
        get
        {
            // A cheap range check comes first. A zero month or day, which is the default, fails
            // here without building any DateTime.
            bool immediateCheck = monthStart > 0 &&
                                  monthStart <= 12 &&
                                  dayStart > 0 &&
                                  dayStart <= 31 &&
                                  monthEnd > 0 &&
                                  monthEnd <= 12 &&
                                  dayEnd != 0 &&
                                  dayEnd <= 31;

            if ( immediateCheck == false )
                return false;

            // The two dates are built only to validate them. An impossible day for its month, such
            // as 31 April or 29 February in a non-leap year, throws ArgumentException and makes
            // the window invalid.
            try
            {
                DateTime now;

                if ( ServerClock.GetInstance ().IsSynced )
                {
                    now = ServerClock.GetInstance ().Now;
                }
                else
                {
                    now = DateTime.Now;
                }

                DateTime start = new DateTime ( now.Year, monthStart, dayStart );
                DateTime end = new DateTime ( endDateIsNextYear ? now.Year + 1 : now.Year, monthEnd, dayEnd );
            }

            catch ( ArgumentException )
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Returns this year's start date, or last year's for a span that crosses New Year. Without a
    /// valid window it returns the current time.
    /// </summary>
    public DateTime GetStartDateTime ()
    {
        DateTime now;

        if ( ServerClock.GetInstance ().IsSynced )
        {
            now = ServerClock.GetInstance ().Now;
        }
        else
        {
            now = DateTime.Now;
        }

        if ( AssertGivenTimeSpan )
        {
            DateTime start = new DateTime ( now.Year, monthStart, dayStart );

            // On a day before this year's end date a span crossing New Year began last year.
            if ( endDateIsNextYear && now < new DateTime ( now.Year, monthEnd, dayEnd ) )
                start = start.AddYears ( -1 );

            return start;
        }

        return now;
    }

    /// <summary>
    /// Returns the end date of the window that covers or follows the current time. Without a valid
    /// window it returns the current time.
    /// </summary>
    public DateTime GetEndDateTime ()
    {
        DateTime now;

        if ( ServerClock.GetInstance ().IsSynced )
        {
            now = ServerClock.GetInstance ().Now;
        }
        else
        {
            now = DateTime.Now;
        }

        if ( AssertGivenTimeSpan )
        {
            // With endDateIsNextYear a span can cross New Year. For example, 20 Dec to 6 Jan ends
            // on 6 Jan of the following year, or of this year on a day before 6 Jan.
            DateTime end = new DateTime ( endDateIsNextYear && now >= new DateTime ( now.Year, monthEnd, dayEnd ) ? now.Year + 1 : now.Year, monthEnd, dayEnd );

            return end;
        }

        return now;
    }

    [Serializable]
    public class Prize
    {
        [SerializeField]
        [HideInInspector]
        string name;

        public int weight;

        public int rewardAmount;
    }
}
