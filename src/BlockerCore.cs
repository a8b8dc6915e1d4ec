/*
 * Drives a ring of blockers around a core. The core's TransformOverTime spins it about z using
 * speeds from CoreData, and each blocker gets a pooled physics body shaped as an arc on the outer
 * rim. Init switches the physics object off and passes the radii to it. When BlockerCorePhysics is
 * enabled it calls SetAttachmentPhysics, which links the pool found by tag and builds the bodies.
 * Set turns the physics core and this object on or off together.
 */
using System;
using UnityEngine;

public class BlockerCore : AttachCore
{
    /// <summary>
    /// Init replaces the serialized value with PotionaryGame.GetCircleDefinition().
    /// </summary>
    [SerializeField]
    private ColorWheelScriptableObject circleDef;

    private Boolean capsOn;
    private Boolean isAlwaysBlocking;

    #region constructors
    public BlockerCore () : base()
    {
        attachmentPrefabPath = "Prefabs/Blocker";
    }
    #endregion

    #region properties

	public Boolean CapsOn
	{
	    get
	    {
	        return capsOn;
	    }

	    set
	    {
	        capsOn = value;
	    }
	}

    /// <summary>
    /// Looked up on PhysicsCore on first use and stored in the shared corePhysics field. The cast
    /// yields null if that field holds a different CorePhysics type.
    /// </summary>
    public BlockerCorePhysics BlockerCorePhysics
	{
		get 
		{
			if (corePhysics == null)
				corePhysics = PhysicsCore.GetComponent<BlockerCorePhysics>(); 

			return corePhysics as BlockerCorePhysics; 
		}
	}

    public Boolean IsAlwaysBlocking
    {
        get
        {
            return isAlwaysBlocking;
        }

        set
        {
            // Setting the flag also pushes it to every current attachment, each cast to Blocker.
            isAlwaysBlocking = value;

            for (Int32 i = 0; i < attachments.Count; i++) 
            {
                (attachments[i] as Blocker).IsAlwaysBlocking = isAlwaysBlocking;
            }
        }
    }

    public ColorWheelScriptableObject CircleDef
    {
        get
        {
            return circleDef;
        }
    }

    #endregion

    #region methods
    void Start ()
    {	
	}

    protected override void Update ()
    {
        base.Update ();
    }

    public void SetAttachmentPhysics ()
    {
        GameObject blockerPool = GameObject.FindGameObjectWithTag ("Blocker Physics Pool");

        if (blockerPool == null)
        {
            Debug.LogWarning("No Blocker Physics Pool found");
            return;
        }

        AttachmentPhysicsPool pool = blockerPool.GetComponent<AttachmentPhysicsPool>();

        SetAttachmentPhysicsPool (pool);

        UpdateAttachmentPhysics();
    }

    /// <summary>
    /// Keeps only the first pool, as in BlockerConveyor, and also hands it to BlockerCorePhysics.
    /// </summary>
    public void SetAttachmentPhysicsPool(AttachmentPhysicsPool pool)
    {
        if (myAttachmentPhysicsPool != null ||
            pool == null ||
            PhysicsCore == null)
        {
            return;
        }

        myAttachmentPhysicsPool = pool;

        BlockerCorePhysics.SetAttachmentPhysicsPool (pool);
    }

    /// <summary>
    /// BlockerCorePhysics lives on the PhysicsCore object, so turning that object on runs its
    /// OnEnable and rebuilds the attachment physics.
    /// </summary>
    public override void Set (Boolean setAs)
    {
        base.Set(setAs);

        PhysicsCore.gameObject.SetActive (setAs);
        gameObject.SetActive (setAs);

        BlockerCorePhysics.Set (setAs);
    }

	/// <summary>
	/// Sets up bodies like the conveyor does, but parents them under the core's main physics node
	/// and shapes them as arcs using attachmentAngleSize and OuterRadius. The node's settings are
	/// rewritten on every pass, and nothing runs for an empty list.
	/// </summary>
	void UpdateAttachmentPhysics ()
	{
	    for (Int32 i = 0; i < attachments.Count; i++) 
        {           
            Blocker attachment = attachments [i] as Blocker;
            BlockerPhysics physics = attachment.BlockerPhysics;

            BlockerCorePhysics.MainPhysicsNode.isKinematic = true;
            BlockerCorePhysics.MainPhysicsNode.interpolation = RigidbodyInterpolation2D.None;
            BlockerCorePhysics.MainPhysicsNode.constraints = RigidbodyConstraints2D.FreezeRotation;

            if (physics == null)
            {
                physics = (BlockerPhysics)myAttachmentPhysicsPool.GetItem (BlockerCorePhysics.MainPhysicsNode.transform, Vector3.zero, attachment.transform.localScale).Item;
                physics.Blocker = attachment;
            }

            BlockerCorePhysics.MainPhysicsNode.transform.localPosition = -Vector3.zero;
            BlockerCorePhysics.MainPhysicsNode.transform.localRotation = Quaternion.identity;
                
            physics.name = String.Format("Blocker Physics {0}", i.ToString());
            attachment.BlockerPhysics = physics;

            attachment.SetCaps (capsOn);

            
            physics.transform.localPosition = Vector3.zero;
            physics.transform.localRotation = Quaternion.identity;
            physics.SetColliders(Vector3.zero, attachmentAngleSize, OuterRadius);


            physics.SetBlockerAsOuterRim ();

            if (!attachment.gameObject.activeSelf)
                attachment.gameObject.SetActive(true);

            // Uses the circle definition's segment count when one is set; otherwise the blocker
            // keeps its own count.
            if (circleDef != null)
            {
                attachment.BlockerGraphics.BlockerSegmentCount = circleDef.blockerSegmentCount;
            }

            attachment.BlockerGraphics.SetAsSymmetrical (false);
            attachment.EnableGraphics ();

            if (!physics.gameObject.activeSelf)
                physics.gameObject.SetActive(true);
        }
	}

    #region polymorphic methods
    /// <summary>
    /// Maps the speed settings onto MainCore's z rotation tween: constant and varying speed, ease,
    /// interval and the tweening flag. Without a TransformOverTime only the base handling applies.
    /// </summary>
    public override void SetCoreMemberData(Int32 index, ref CoreData data)
    {
        base.SetCoreMemberData(index, ref data);

        TransformOverTime coreTween = MainCore.GetComponent<TransformOverTime>();

        if (coreTween != null)
        {
            coreTween.Z = true;

            coreTween.ZConst = data.ConstSpeedPSec;
            coreTween.ZVary = data.VarSpeedPSec;
            coreTween.TweenAdditionEaseType = data.TweenAdditionEaseType;
            coreTween.TweenInterval = data.TweenInterval;
            coreTween.IsTweening = data.IsTweening;
        }
    }

    /// <summary>
    /// The reverse of SetCoreMemberData, reading the same five values back when a TransformOverTime
    /// is present.
    /// </summary>
    public override void GetCoreMemberData(out CoreData data)
    {
        base.GetCoreMemberData(out data);

        TransformOverTime coreTween = MainCore.GetComponent<TransformOverTime>();

        if (coreTween != null)
        {
            data.ConstSpeedPSec = coreTween.ZConst;
            data.VarSpeedPSec = coreTween.ZVary;
            data.TweenAdditionEaseType = coreTween.TweenAdditionEaseType;
            data.TweenInterval = coreTween.TweenInterval;
            data.IsTweening = coreTween.IsTweening;
        }
    }

    protected override void Init ()
    {
        base.Init ();

        // The physics object starts inactive here, and Set turns it on.
        if (PhysicsCore != null && BlockerCorePhysics != null)
        {
            BlockerCorePhysics.gameObject.SetActive(false);

            BlockerCorePhysics.InnerRadius = InnerRadius;
            BlockerCorePhysics.OuterRadius = OuterRadius;
        }

        circleDef = PotionaryGame.GetCircleDefinition();
    }

    /// <summary>
    /// Clears the field directly rather than through the property, so attachments keep their
    /// current flag.
    /// </summary>
    public override void Reset ()
    {
        base.Reset ();

        isAlwaysBlocking = false;
    }

    protected override void OnDestroy ()
    {
        base.OnDestroy ();
    }
    #endregion

	#endregion
}
