using System;
using System.Linq;

/// <summary>
/// Picks candidates by integer weight. Weights [1,3,6] give ticks [1,4,10], and the roll is 1..10
/// because Random.Range excludes its int maximum. A roll of 1 picks index 0, 2..4 picks 1 and 5..10
/// picks 2. Zero weights are never chosen. The fallbacks are reached only when no tick reaches the
/// roll, e.g. all weights zero.
/// </summary>
public class ProbCalc2<CandidateType>
{

    // constructor

    public ProbCalc2(CandidateType[] arg_candidates, int[] arg_probs)
    {
        m_candidates = arg_candidates;

        m_probs = arg_probs;

        m_probs_tick = new int[arg_probs.Length];

        // Aggregate throws on an empty array. The candidate array must be at least as long as the
        // weights.
        m_probs_total = m_probs.Aggregate((a, b) => b + a);

        int sum = 0;
        for (int i = 0; i < arg_probs.Length; i++)
        {
            // add to sum the probability of each candidate

            sum += m_probs[i];

            // record the current sum in tick.

            m_probs_tick[i] = sum;
        }
    }

    private CandidateType[] m_candidates;

    private int[] m_probs;

    private int m_probs_total;

    private int[] m_probs_tick;
    /// <summary>
    /// Gets the next.
    /// </summary>
    /// <returns>
    /// The next.
    /// </returns>
    public CandidateType GetNext()
    {
        // throw the dice

        int dice_num = UnityEngine.Random.Range(1, m_probs_total + 1);

        // go through the tick list

        for (int i = 0; i < m_probs_tick.Length; i++)
        {
            // selects the first candidate that falls in the range

            if (dice_num <= m_probs_tick[i])
            {
                return m_candidates[i];
            }
        }

        // fallback

        return default(CandidateType);
    }

    /// <summary>
    /// Gets the index of the next.
    /// </summary>
    /// <returns>
    /// The next index int.
    /// </returns>
    public int GetNextInt()
    {
        // throw the dice

        int dice_num = UnityEngine.Random.Range(1, m_probs_total + 1);

        // go through the tick list

        for (int i = 0; i < m_probs_tick.Length; i++)
        {
            // selects the first candidate that falls in the range

            if (dice_num <= m_probs_tick[i])
            {
                return i;
            }
        }

        // fallback

        return -1;
    }
}
