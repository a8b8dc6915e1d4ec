/*
 * Builds the collision shape of a blocker. SetColliders places four corners on an arc band, and
 * SetQuadColliders places them on a scaled square around a centre. SetBlockerAsOuterRim and
 * SetQuadColliders then write a closed point loop into the inherited wall and make its rigidbody
 * kinematic. BlockerGraphics reads CornerPoints and BlockerWidth from here, so corners must be set
 * before the graphics build. While marked as a follower, FixedUpdate keeps the rigidbody on the
 * blocker's position, and the pool hooks clear that mark.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlockerPhysics : AttachmentPhysics
{
    [SerializeField]
    private float blockerWidth     = 0.2f;
    private const int kBlockerCapInnerPointSize = 3;
    /// <summary>
    /// Order depends on the builder. SetColliders: 0 and 1 outer at plus and minus half the
    /// opening, 2 and 3 inner. SetQuadColliders: (+x,+y), (+x,-y), (-x,-y), (-x,+y).
    /// </summary>
    protected Vector2[] cornerPoints;


    private bool isFollowingBlocker = false;


    public BlockerPhysics() : base()
    {
    }


    #region Properties
    public Vector2[] CornerPoints
    {
        get{return cornerPoints;}
        set{cornerPoints = value;}
    }


    public float BlockerWidth
    {
        get{return blockerWidth;}
        set{blockerWidth = value;}
    }


    [SerializeField]
    public Blocker Blocker
    {
        get{return attachment as Blocker;}
        // Only the first assignment takes effect; once attachment is set, later values are
        // ignored.
        set
        {
            if(attachment == null)
            {
                attachment = value;
            }
        }
    }
    #endregion


    public void SetAsFollower(bool setAs)
    {
        isFollowingBlocker = setAs;
    }


    /// <summary>
    /// Cleared on both get and return so a reused pooled object never starts out following.
    /// </summary>
    public override void OnGet()
    {
        base.OnGet();
        isFollowingBlocker = false;
    }


    public override void OnReturn()
    {
        base.OnReturn();
        isFollowingBlocker = false;
    }


    /// <summary>
    /// A kinematic body is moved by setting its transform directly; otherwise MovePosition lets the
    /// move happen through the physics step.
    /// </summary>
    public void FixedUpdate()
    {
        if(isFollowingBlocker && rigidB != null)
        {
            if(rigidB.isKinematic)
            {
                rigidB.transform.position = Blocker.transform.position;
            }
            else
            {
                rigidB.MovePosition(Blocker.transform.position);
            }
        }
    }


    /// <summary>
    /// Returns null for a negative count and also for zero, since the list is only created inside
    /// the loop. Points lie on the circle whose diameter is p1-p2. Example: p1 (0,0), p2 (2,0),
    /// angle 90, count 2: increment 30, rotations 60 then 30 give (1.5,0.866) then (1.866,0.5).
    /// </summary>
    public List<Vector2> GetCirclePartFromPointToPointAtAngle(Vector2 p1,Vector2 p2,float angle,int innerPointCount)
    {
        List<Vector2> points = null;
        if(innerPointCount < 0)
        {
            return points;
        }

        Vector2 overallHalf  = (p2-p1) * 0.5f;
        Vector2 overallCent  = p1 + overallHalf;

        float increment = angle / (innerPointCount+1);
        for(int i = 0;i < innerPointCount;i++)
        {
            points = HelperMethods.InstantiateListIfNeeded(points,-1);
            // A positive angle counts down from it; a negative angle has a negative increment, so
            // -90 gives -30 then -60.
            float currentAngle = (angle >= 0)? angle - increment * (i+1) : increment * (i+1);
            Vector2 alterPoint = Quaternion.AngleAxis(currentAngle, Vector3.forward) * overallHalf;
            points.Add(overallCent + alterPoint);
        }
        return points;
    }


    /// <summary>
    /// Needs at least four corners from SetColliders. It traces outer corner 0 along its arc to
    /// corner 1, then goes from inner corner 3 back to corner 2, and closes on corner 0.
    /// </summary>
    public void SetBlockerAsOuterRim()
    {
        if(cornerPoints == null || cornerPoints.Length < 4)
        {
            return;
        }

        Vector2 halfWeapPoint = cornerPoints[0];
        Vector2 _1stCPoint    = cornerPoints[1];
        Vector2 halfBPoint    = cornerPoints[2];
        Vector2 _1stBPoint    = cornerPoints[3];

        List<Vector2> points = new List<Vector2>();

        float opening         = AngleOpening * Mathf.Deg2Rad;
        // Opening as a fraction of a half turn; the count multiplies it by the inherited
        // pointsPerRadian. Example: a 60 degree opening gives 1/3, and a pointsPerRadian of 12
        // gives 4 steps of 15 degrees.
        float angle           = opening / Mathf.PI;
        int numInBetweenCAll  = 1;
        if(Mathf.Approximately(angle,0f))
        {
            numInBetweenCAll = 0;
        }
            numInBetweenCAll      = Mathf.RoundToInt(angle * pointsPerRadian);

            points.Add(halfWeapPoint);
        int   validPointCount = 0;
        float anglePerIncrm   = opening / numInBetweenCAll;
        for(int pt = 0;pt < numInBetweenCAll;pt++)
        {
            // Negative angle rotates clockwise from corner 0 toward corner 1, which SetColliders
            // placed at minus half the opening.
            float angleToUse = -anglePerIncrm * pt * Mathf.Rad2Deg;
            Vector2   n      = Quaternion.AngleAxis(angleToUse, Vector3.forward) * halfWeapPoint;
            points.Add(new Vector3(n.x,n.y));
            validPointCount++;
        }

        points.Add(_1stCPoint);

        if(Blocker.CapsOn)
        {
        }

            float   innerAnglePerIncrm   = opening / numInBetweenCAll;
        for(int pt = 0;pt < numInBetweenCAll;pt++)
        {
            // Positive angle rotates corner 3 counter-clockwise back toward corner 2.
            float angleToUse = innerAnglePerIncrm * pt * Mathf.Rad2Deg;
            Vector2   n          = Quaternion.AngleAxis(angleToUse, Vector3.forward) * _1stBPoint;
            points.Add(new Vector2(n.x,n.y));
            validPointCount++;
        }
        points.Add(halfBPoint);

        if(Blocker.CapsOn)
        {
        }

        points.Add(halfWeapPoint);

        List<Vector2> wallPoints = new List<Vector2>();
        wallPoints.AddRange(points);
        wall.points        = wallPoints.ToArray();
        wall.offset        = Vector2.zero;
        // Kinematic with all motion frozen, so the wall stays where the points put it.
        wall.attachedRigidbody.isKinematic    = true;
        wall.attachedRigidbody.interpolation  = RigidbodyInterpolation2D.None;
        wall.attachedRigidbody.constraints    = RigidbodyConstraints2D.FreezeAll;
    }

    /// <summary>
    /// The base runs first, then the four corners are replaced. Example: local position (0,3),
    /// centre 0, outer radius 2, width 0.2, opening 60 give p1 (0,2) and p2 (0,1.8); corner 0 is
    /// (-1,1.732) and corner 1 is (1,1.732).
    /// </summary>
    public override void SetColliders(Vector2 centrePoint,float openingAngle, float outerRadius)
    {
        base.SetColliders(centrePoint,openingAngle,outerRadius);

        cornerPoints = new Vector2[4];
        Vector2 p1;
        p1 = new Vector2();
        Vector2 p2;
        p2 = new Vector2();

        Vector2 worldCentralPointNormalized = HelperMethods.V3ToV2(Attachment.transform.localPosition).normalized;
        Vector2 outerPointsWorld  = worldCentralPointNormalized * outerRadius;
        Vector2 rimPointsWorld    = worldCentralPointNormalized * (outerRadius - blockerWidth);

        p1 = centrePoint + outerPointsWorld;
        p2 = centrePoint + rimPointsWorld;


        // The rotation is about the origin, not about centrePoint, so a non-zero centre is rotated
        // too.
        cornerPoints[0]           = Quaternion.AngleAxis( openingAngle * 0.5f,Vector3.forward) * p1;
        cornerPoints[1]           = Quaternion.AngleAxis( openingAngle * 0.5f,-Vector3.forward) * p1;
        cornerPoints[2]           = Quaternion.AngleAxis( openingAngle * 0.5f,Vector3.forward) * p2;
        cornerPoints[3]           = Quaternion.AngleAxis( openingAngle * 0.5f,-Vector3.forward) * p2;
    }

    /// <summary>
    /// Half-extent is blockerWidth * 0.5 per axis times scale. Example: width 0.2 and scale (2,1)
    /// give corners (0.2,0.1), (0.2,-0.1), (-0.2,-0.1), (-0.2,0.1).
    /// </summary>
    public void SetQuadColliders(Vector2 centrePoint,Vector3 attachmentScale)
    {
        cornerPoints    = new Vector2[4];
        cornerPoints[0] = centrePoint + new Vector2(blockerWidth*0.5f*attachmentScale.x,blockerWidth*0.5f*attachmentScale.y);
        cornerPoints[1] = centrePoint + new Vector2(blockerWidth*0.5f*attachmentScale.x,-blockerWidth*0.5f*attachmentScale.y);
        cornerPoints[2] = centrePoint + new Vector2(-blockerWidth*0.5f*attachmentScale.x,-blockerWidth*0.5f*attachmentScale.y);
        cornerPoints[3] = centrePoint + new Vector2(-blockerWidth*0.5f*attachmentScale.x,blockerWidth*0.5f*attachmentScale.y);

        List<Vector2> points = new List<Vector2>();
        points.Add(cornerPoints[0]);

        if(Blocker.CapsOn)
        {
        }

        points.Add(cornerPoints[1]);
        points.Add(cornerPoints[2]);

        if(Blocker.CapsOn)
        {
        }

        // The loop repeats corner 0 at the end so the shape closes.
        points.Add(cornerPoints[3]);
        points.Add(cornerPoints[0]);

        List<Vector2> wallPoints = new List<Vector2>();
        wallPoints.AddRange(points);
        wall.points = wallPoints.ToArray();

        wall.offset     = Vector2.zero;
        wall.attachedRigidbody.isKinematic    = true;
        wall.attachedRigidbody.interpolation  = RigidbodyInterpolation2D.None;
    }
}
