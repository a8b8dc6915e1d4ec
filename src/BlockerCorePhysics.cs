/*
 * Physics side of a BlockerCore. It exposes the core's radii, giving 0 when its core is not a
 * BlockerCore. On enable it asks the core to build the attachment physics and then turns itself to
 * the leading transform's z angle.
 */
using System;
using UnityEngine;

public class BlockerCorePhysics : CorePhysics
{
    #region constructors
    public BlockerCorePhysics() : base() {}
    #endregion

	#region properties	

	public BlockerCore BlockerCore
	{
		get { return core as BlockerCore; }
	}

    public Single InnerRadius
    {
        get
        {
            return BlockerCore != null ? BlockerCore.InnerRadius : 0f;
        }

        set
        {
            if (BlockerCore != null)
            {
                BlockerCore.InnerRadius = value;
            }
        }
    }

    public Single OuterRadius
    {
        get
        {
            return BlockerCore != null ? BlockerCore.OuterRadius : 0f;
        }

        set
        {
            if (BlockerCore != null)
            {
                BlockerCore.OuterRadius = value;
            }
        }
    }
	#endregion

	#region methods

	void Awake()
	{
	}

    /// <summary>
    /// Rotate adds to the current rotation. r is the signed z angle in degrees, because multiplying
    /// the angle by axis.z flips the sign for a negative axis. An infinite result is replaced by 0.
    /// </summary>
    void OnEnable ()
    {
        if (BlockerCore != null)
        {
            BlockerCore.SetAttachmentPhysics ();
        }

        Single rotationAngle = 0f;
        Vector3 axisOfRotation = Vector3.forward;
        LeadingTransform.localRotation.ToAngleAxis( out rotationAngle, out axisOfRotation);	

        r = rotationAngle * axisOfRotation.z;

        if (HelperMethods.IsInf(r))
            r = 0f;

        transform.Rotate(new Vector3 (0f, 0f, r));
    }
    #endregion
}
