/*
 * Shapes the funnel's colliders. SetColliders sets the wall edge collider to a V of three points
 * opened around the funnel's direction. SetFunnelOuterRim turns the entrance polygon into a
 * trigger that follows the outer arc between two given points and closes near the centre.
 * SetFunnelOuterRim needs the wall from SetColliders first, and it returns early while the wall
 * has fewer than three points.
 */
using UnityEngine;
using System.Collections.Generic;

public class FunnelPhysics : AttachmentPhysics
{
    #region fields

    [SerializeField]
    private PolygonCollider2D entrance;
    [Range(0.000001F, 5f)]
    [SerializeField]
    private float outerRadiusPaddingWorld;
    [SerializeField]
    private float funnelCollisonPolygonCentralOffset = 0.75F;
    #endregion

    #region properties

    public float OuterRadiusPaddingWorld
    {
        set
        {
            outerRadiusPaddingWorld = value;
        }
        get
        {
            return outerRadiusPaddingWorld;
        }
    }

    public float OuterRadiusPaddingPixels
    {
        get
        {
            return Helper.GetWorldPointsToPixels(outerRadiusPaddingWorld);
        }
    }

    /// <summary>
    /// The setter takes effect only while no attachment is set, so the first funnel assigned stays.
    /// </summary>
    public Funnel Funnel
    {
        get
        {
            return this.attachment as Funnel;
        }
        set
        {
            if (this.attachment == null)
                this.attachment = value;
        }
    }

    #endregion

    #region functions

    public void SetFunnelOuterRim(Vector2 outerEdgeP1, Vector2 outerEdgeP2)
    {
        if (wall == null || 3 > wall.pointCount)
        {
            return;
        }

        // Openings above 340 degrees are logged and clamped to 340.
        float openingAngle = AngleOpening*Mathf.Deg2Rad;

        if (AngleOpening > 340F)
        {
            Debug.LogError("Funnels at angles greater than 340 degrees are not supported, setting to 340");

            openingAngle = 340 * Mathf.Deg2Rad;

        }

        float wiperArcLength = openingAngle/Mathf.PI;
        // The point count scales with the opening as a fraction of pi: 90 degrees gives 0.5, which
        // is multiplied by pointsPerRadian and rounded.
        int pointCountOfEdge = Mathf.RoundToInt(wiperArcLength*pointsPerRadian);

        var result = new List<Vector2>();
        result.Add(outerEdgeP1);

        float angleIncrements = openingAngle/pointCountOfEdge;
        // Each step turns outerEdgeP1 clockwise by one more increment. Step 0 repeats outerEdgeP1,
        // which was already added.
        for (int i = 0; i < pointCountOfEdge; i++)
        {
            float angle = -angleIncrements*i*Mathf.Rad2Deg; // positive x axis is our 0 degree reference angle, anticlockwise is negative and clockwise positive
            Vector2 pos = Quaternion.AngleAxis(angle, Vector3.forward)*outerEdgeP1;
            result.Add(new Vector3(pos.x, pos.y));
        }

        result.Add(outerEdgeP2);

        List<Vector2> collPoints = new List<Vector2>();
        collPoints.AddRange(result);

        // The last polygon point lies funnelCollisonPolygonCentralOffset from the origin along the
        // funnel's direction and closes the shape toward the centre.
        Vector2 normFunnOffset = HelperMethods.V3ToV2(this.Funnel.transform.localPosition).normalized;
        Vector2 addOffset = normFunnOffset*funnelCollisonPolygonCentralOffset;
        Vector2 pos3 = Vector2.zero + addOffset;

        collPoints.Add(pos3);

        entrance.isTrigger = true;
        entrance.points = collPoints.ToArray();
        entrance.offset = Vector2.zero;
    }

    /// <summary>
    /// Example: with the funnel at local position (0, 3), outerRadius 2, padding 0.2 and
    /// centrePoint zero, p1 is (0, 1.8). An opening of 90 degrees then puts point 0 at about
    /// (-1.27, 1.27) and point 1 at (1.27, 1.27), with the origin between them.
    /// </summary>
    public override void SetColliders(Vector2 centrePoint, float openingAngle, float outerRadius)
    {
        base.SetColliders(centrePoint, openingAngle, outerRadius);

        Vector2 p1;
        
        p1 = new Vector2();
        
        Vector2[] points = new Vector2[] { Vector2.zero, Vector2.zero };

        Vector2 normFunnOffset = HelperMethods.V3ToV2(this.Attachment.transform.localPosition).normalized;
        Vector2 inset = normFunnOffset*(outerRadius - OuterRadiusPaddingWorld);

        p1 = centrePoint + inset;
        // A zero-degree rotation leaves p1 unchanged.
        p1 = Quaternion.AngleAxis(0F, Vector3.forward)*p1;

        points[0] = Quaternion.AngleAxis(openingAngle*0.5F, Vector3.forward)*p1;
        points[1] = Quaternion.AngleAxis(openingAngle*0.5f, -Vector3.forward) * p1;

        wall.points = new Vector2[] { points[0], Vector2.zero, points[1] };
        wall.offset = Vector2.zero;
    }
    #endregion
}
