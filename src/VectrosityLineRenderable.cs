/*
 * Orders line renderables by ascending render index, so sorting a list of them places lower
 * indices first.
 */
using System;

public class VectrosityLineRenderable : IComparable<VectrosityLineRenderable>
{
    public IVectrosityRenderable renderable;

    public int CompareTo(VectrosityLineRenderable other)
    {
        // A null other, or one with no renderable, compares as equal rather than being ordered.
        if (other == null)
            return 0;

        if (other.renderable == null)
            return 0;

        if (other.renderable.GetRenderIndex() == this.renderable.GetRenderIndex())
            return 0;
        // For example, if this index is 5 and the other's is 3, this one returns 1 and sorts
        // after.
        if (other.renderable.GetRenderIndex() < this.renderable.GetRenderIndex())
            return 1;
        if (other.renderable.GetRenderIndex() > this.renderable.GetRenderIndex())
        {
            return -1;
        }

        return 0;
    }
}
