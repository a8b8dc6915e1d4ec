/*
 * Serializable holder for a list of Circle objects, starting empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CircleCollection
{
    public List<Circle> circles = new List<Circle>();
}
