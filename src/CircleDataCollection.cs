/*
 * Holds a list of circle definitions plus a global draw flag, and can copy another collection.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CircleDataCollection
{
    public List<CircleData> definitions;
    public bool drawCircles = true;

    public CircleDataCollection ()
    {
        definitions = new List<CircleData> ();
    }

    /// <summary>
    /// Each definition is rebuilt through the CircleData copy constructor, so the new list holds
    /// its own CircleData objects rather than the source's references.
    /// </summary>
    public CircleDataCollection ( CircleDataCollection copy )
    {
        definitions = new List<CircleData> ();

        for ( int i = 0; i < copy.definitions.Count; ++i )
        {
            definitions.Add ( new CircleData ( copy.definitions [ i ] ) );
        }

        drawCircles = copy.drawCircles;
    }
}
