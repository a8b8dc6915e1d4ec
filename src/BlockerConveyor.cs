/*
 * Runs a horizontal conveyor of blockers built from two pages, each sliding along x and jumping to
 * the far side of the other page after it moves a full width. SetCoreMemberData creates the two
 * pages and gives them their speed. Set then sizes each page to the screen, spreads the blockers
 * over page 0 and fills page 1 with copies of them. Update does the wrapping each frame. Physics
 * bodies come from a pool found by tag in SetAttachmentPhysics, which ConveyorPhysics calls when
 * it is enabled. BlockerConveyorSetup holds the serializable settings for a conveyor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlockerConveyor : AttachCore
{
    /// <summary>
    /// Set refuses to lay out any other number of pages, and Update finds the partner page as index
    /// 1 or 0, so the wrapping only works with exactly two.
    /// </summary>
    private const Int32 childrenCount = 2;
    private const Single referenceScreenWidth = 640f;

    [SerializeField]
    #region serialized fields
    private Single blockerWidth = 0.2f;
    #endregion

    #region nonserialized fields
    private Boolean capsOn;
    private Boolean isAlwaysBlocking;
    /// <summary>
    /// World width of one page, read from each page's screen-size component in Set; it sets page
    /// spacing, blocker spacing and the wrap distance in Update.
    /// </summary>
    private Single screenWidthInWorld;
    protected ConveyorPhysics conveyorPhysics;
    #endregion


    [SerializeField]
    Single pixelsPerSecondMoveSpeed = 5f;
    
	/// <summary>
	/// Pages in creation order: index 0 holds the original blockers and index 1 holds their copies.
	/// </summary>
	List<TranslateOverTime> convChildren = new List<TranslateOverTime>( childrenCount );

	#region constructors
	public BlockerConveyor () : base()
	{
		attachmentPrefabPath = "Prefabs/Blocker";		
	}
	#endregion
	
	#region properties
    public Single BlockerWidth
    {
        get
        {
            return blockerWidth;
        }

        set
        {
            blockerWidth = value;
        }
    }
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

    public Boolean IsAlwaysBlocking
    {
        get
        {
            return isAlwaysBlocking;
        }

        // Setting the flag also pushes it to every current attachment, each cast to Blocker.
        set
        {
            isAlwaysBlocking = value;

            for (Int32 i = 0; i < attachments.Count; i++) 
            {
                (attachments[i] as Blocker).IsAlwaysBlocking = isAlwaysBlocking;
            }
        }
    }
    public Single PixelsPerSecondMoveSpeed
    {
        get
        {
            return pixelsPerSecondMoveSpeed;
        }
    }
    #endregion

    #region methods
    void Start ()
    {	
	}

    public override void Reset ()
    {
        base.Reset ();
    }

    public override void OnGet ()
    {
        base.OnGet();

        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Links the pool (only the first one is kept) and then gives every attachment a physics body.
    /// </summary>
    public void SetAttachmentPhysics ()
    {
        // The pool is looked up by tag each call; if none is tagged, the warning is logged and
        // nothing more is done.
        GameObject blockerPool = GameObject.FindGameObjectWithTag ("Blocker Physics Pool");

        if (blockerPool == null)
        {
            Debug.LogWarning("No Blocker Physics Pool found for Conveyor");
            return;
        }

        AttachmentPhysicsPool pool = blockerPool.GetComponent<AttachmentPhysicsPool>();

        SetAttachmentPhysicsPool (pool);

        UpdateAttachmentPhysics();
    }

    /// <summary>
    /// Depends on SetCoreMemberData having created both pages; otherwise it logs an error and stops
    /// after the base call. For each page it sizes the screen-rect component and records its width
    /// before SetupPage uses that width.
    /// </summary>
    public override void Set (Boolean setAs)
    {
        base.Set(setAs);

        if (convChildren.Count != childrenCount)
        {
            Debug.LogError("Conveyor Children Count does not Match");
            return;
        }

        for (Int32 i = 0; i < convChildren.Count; i++)
        {
            SetRectTransformToScreenSize setRect = convChildren[i].GetComponent<SetRectTransformToScreenSize>();
            setRect.Set ();

            screenWidthInWorld = setRect.Size.x;

            SetupPage (i, convChildren[i]);
        }

        transform.localScale = Vector3.one;
    }

	/// <summary>
	/// Takes a body from the pool only for a blocker that has none, so repeated calls reuse bodies.
	/// A new body is placed under PhysicsCore and set as a follower of its blocker. This relies on
	/// myAttachmentPhysicsPool being set, which SetAttachmentPhysics does just before calling here.
	/// </summary>
	void UpdateAttachmentPhysics ()
	{
	    for (Int32 i = 0; i < attachments.Count; i++) 
        {           
            Blocker attachment = attachments [i] as Blocker;
            BlockerPhysics physics = attachment.BlockerPhysics;

            if (physics == null)
            {
                physics = (BlockerPhysics)myAttachmentPhysicsPool.GetItem(PhysicsCore, Vector3.zero, attachment.transform.localScale).Item;
                physics.Blocker = attachment;
                physics.SetAsFollower (true);
            }

            physics.BlockerWidth = BlockerWidth;
            
            physics.name = String.Format("Blocker Physics {0}", i.ToString());
            attachment.BlockerPhysics = physics;

            attachment.SetCaps (capsOn);

            physics.transform.position = attachment.transform.position;
            physics.transform.localRotation = Quaternion.identity;
            // Kinematic with rotation frozen, so forces and collisions neither push nor turn the
            // body.
            physics.Rigidbody2D.isKinematic = true;
            physics.Rigidbody2D.interpolation = RigidbodyInterpolation2D.None;
            physics.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
            // Quad colliders sized by attachmentScale, whereas BlockerCore builds arc colliders
            // from angle size and radius.
            physics.SetQuadColliders(Vector3.zero, attachmentScale);

            if (!attachment.gameObject.activeSelf)
                attachment.gameObject.SetActive(true);

            // Symmetrical graphics here, while the ring blockers in BlockerCore set this false.
            attachment.BlockerGraphics.SetAsSymmetrical (true);
            attachment.EnableGraphics ();

            if (!physics.gameObject.activeSelf)
                physics.gameObject.SetActive(true);
        }
	}

    protected override void Init ()
    {
        // Once inited is set, later calls skip the base initialisation.
        if (inited)
            return;    

		base.Init ();
	}

    /// <summary>
    /// Has to run before Set because it creates the pages that Set checks for. It also switches the
    /// conveyor physics object off; turning that object on later runs ConveyorPhysics.OnEnable,
    /// which sets up the blocker physics.
    /// </summary>
    public override void SetCoreMemberData(Int32 index, ref CoreData data)
    {
        base.SetCoreMemberData(index, ref data);

        TransformOverTime coreTween = MainCore.GetComponent<TransformOverTime>();

        if (coreTween != null)
        {
        }

        if (data.SwitchColours)
        {
        }

        if (data.Shuffle)
        {   
        }

        if (data.ToggleConstantSpeed)
        {       
        }

        if (data.ToggleVariableSpeed)
        {
        }

        if (data.ToggleDirectionFlip)
        {
        }
           
        if (PhysicsCore != null && ConveyorPhysics != null)
        {
            ConveyorPhysics.gameObject.SetActive(false);

            ConveyorPhysics.DistanceFromBottom = OuterRadius;
        }

        // Starts from the current page count, so pages are only added until there are two and
        // later calls add none.
        for (Int32 i = convChildren.Count; i < childrenCount; i++)
        {    
            GameObject conveyorChild = new GameObject();
            conveyorChild.name = String.Format("Conveyor Child {0}", i.ToString() );
            
            conveyorChild.transform.SetParent(this.transform, false);
                    
            Vector3 conveyorChildPos = conveyorChild.transform.localPosition;
            // Each page sits OuterRadius up from the conveyor, and SetupPage and Update keep y at
            // that value.
            conveyorChildPos.y = OuterRadius;
            conveyorChild.transform.localPosition = conveyorChildPos;
            
            SetRectTransformToScreenSize setScreenRect = conveyorChild.AddComponent<SetRectTransformToScreenSize>();
            // The component is then sized by the explicit setRect.Set() call in Set, once per
            // page.
            setScreenRect.InitManually = true;
            
            TranslateOverTime tweener = conveyorChild.AddComponent<TranslateOverTime>();
            convChildren.Add( tweener );
        }

        for (Int32 i = 0; i < convChildren.Count; i++)
        {
            convChildren[i].X = true;

            // Chained assignment: the shared speed field and each page's x speed all take
            // data.ConstSpeedPSec. Its sign chooses the wrap branch in Update.
            convChildren[i].XConst = pixelsPerSecondMoveSpeed = data.ConstSpeedPSec;

            convChildren[i].IsTweening = data.IsTweening;
        }
    }

    /// <summary>
    /// Reads speed and tweening state back from MainCore's TransformOverTime, or else from a
    /// TransformRigidbody2D; with neither, the values from the base call are left in place.
    /// </summary>
    public override void GetCoreMemberData(out CoreData data)
    {
        base.GetCoreMemberData(out data);
       
        TransformOverTime coreTween = MainCore.GetComponent<TransformOverTime>();

        if (coreTween != null)
        {
            data.ConstSpeedPSec = coreTween.XConst;

            data.IsTweening = coreTween.IsTweening;
        }
        else
        {
            TransformRigidbody2D coreRigidbody = MainCore.GetComponent<TransformRigidbody2D>();

            if (coreRigidbody != null)
            {
                data.ConstSpeedPSec = coreRigidbody.XConst;

                data.IsTweening = coreRigidbody.IsTweening;
            }
        }

        if (data.SwitchColours)
        {
        }

        if (data.Shuffle)
        { 
        }

        if (data.ToggleConstantSpeed)
        {       
        }

        if (data.ToggleVariableSpeed)
        {
        }

        if (data.ToggleDirectionFlip)
        {
        }
    }

	void PushBack()
	{
		TranslateOverTime frontPage = convChildren[0];
		convChildren.RemoveAt (0);

		Vector3 frontPagePos = Vector3.zero;
		Vector3 backPagePos = Vector3.zero;

		frontPagePos = new Vector3 (screenWidthInWorld * -1, OuterRadius);

		backPagePos = new Vector3 (frontPagePos.x + screenWidthInWorld * 2, OuterRadius);
	}
		
	protected override void SetAttachments ()
	{}		

	#region efficient getter/setter

	/// <summary>
	/// Looked up on PhysicsCore the first time and cached. While no such component exists it stays
	/// null and is looked up again on each use.
	/// </summary>
	public ConveyorPhysics ConveyorPhysics
	{
		get 
		{
			if (conveyorPhysics == null)
				conveyorPhysics = PhysicsCore.GetComponent<ConveyorPhysics> (); 

			return conveyorPhysics; 
		}
	}

	#endregion

    /// <summary>
    /// Keeps the first pool it receives. Once a pool is set, or when the pool is null or there is
    /// no PhysicsCore, later calls do nothing. The pool is also handed to ConveyorPhysics, which
    /// keeps its own first pool in the same way.
    /// </summary>
    public void SetAttachmentPhysicsPool (AttachmentPhysicsPool pool)
    {
        if (myAttachmentPhysicsPool != null ||
            pool == null ||
            PhysicsCore == null)
        {
            return;
        }

        myAttachmentPhysicsPool = pool;

        ConveyorPhysics.SetAttachmentPhysicsPool (pool);
    }

    /// <summary>
    /// Page 0 sits at x 0 and takes every current attachment as a child, spread over one width.
    /// Page 1 sits one width to the left and gets a copy of each of those blockers, so the two
    /// pages lie side by side.
    /// </summary>
    void SetupPage (Int32 i, TranslateOverTime pageTweener)
    {
        Vector3 pagePos = Vector3.zero;
        Vector3 pageNewPos = Vector3.zero;

        if (i == 0)
        {
            pagePos = Vector3.zero;
            pagePos.y = OuterRadius;

            pageNewPos = new Vector3 (pagePos.x + screenWidthInWorld, pagePos.y);

            for (Int32 j = 0; j < attachments.Count; j++) 
            {           
                Blocker attachment = (Blocker)attachments [j];

                attachment.transform.SetParent (pageTweener.transform, false);

                Single fullScreenWidth = screenWidthInWorld;
                // Uses the absolute width, so a negative size still spreads the blockers from left
                // to right.
                fullScreenWidth = fullScreenWidth < 0f ? screenWidthInWorld * - 1f : fullScreenWidth;

                // Centres each blocker in its own slot. With width 10 and 4 blockers, inc is 2.5,
                // so x runs -3.75, -1.25, 1.25 and 3.75.
                Single startPos = - fullScreenWidth * 0.5f;
                Single inc = fullScreenWidth / attachments.Count;

                startPos += inc / 2;

                attachment.transform.localPosition = new Vector2(startPos + j * inc, 0f);
            }
        }
        else
        {
            pagePos = new Vector3 (screenWidthInWorld * -1, OuterRadius);

            pageNewPos = new Vector3 (pagePos.x + screenWidthInWorld * 2, pagePos.y);

			// Without a blocker pool the copies are made with Instantiate; otherwise they are
			// taken from myPool. Both paths capture the count first, so only the original blockers
			// are copied even as the copies are appended.
			if (myPool == null)
			{
	            Int32 count = attachments.Count;

	            for (Int32 j = 0; j < count; j++)
	            {
	                GameObject instantiateObject = GameObject.Instantiate(attachments[j].gameObject);
	                instantiateObject.transform.SetParent(pageTweener.transform, false);

					Blocker blocker = instantiateObject.GetComponent<Blocker>();

					// take care to clone from main set, ahead of 2nd
					blocker.CloneFrom ((Blocker)attachments [j], attachments.Count );

	                attachments.Add( blocker );
				}
            }
			else
			{
				Int32 count = attachments.Count;

				for (Int32 j = 0; j < count; j++)
				{
					// A pooled blocker is placed under page 1 at its original's local position, so
					// page 1 repeats the layout of page 0.
					Blocker blocker = (Blocker)myPool.GetItem (pageTweener.transform, attachments [j].transform.localPosition, Vector3.one);

					// take care to clone from main set, ahead of 2nd
					blocker.CloneFrom ((Blocker)attachments [j], attachments.Count );

					blocker.transform.localPosition = attachments [j].transform.localPosition;

					attachments.Add (blocker);
				}
			}
        }

        pageTweener.transform.localPosition = pagePos;
    }

    /// <summary>
    /// Scales the requested count by how the screen shape compares with a height-to-width value of
    /// 1.7778. The divisions by countToAdd cancel out, so the total is round(countToAdd * 1.7778 /
    /// (height / width)). On a 1920 by 1080 screen the ratio is 0.5625, and a countToAdd of 4 gives
    /// 12.64, so 13. A zero count, a zero screen side or a total that rounds to 0 returns null.
    /// </summary>
    public override List<Attachable> AddAttachmentCount (Int32 countToAdd)
    {
        if (countToAdd == 0)
            return null;

        if (Screen.height == 0 || Screen.width == 0)
            return null;

        Single height = Screen.height;
        Single width = Screen.width;

        Single ratio = height / width;

        Single goldenRatio = 1.7778f;
        goldenRatio /= countToAdd;

        Single step = ratio / countToAdd;
        Single stepRatio = goldenRatio / step;

        Int32 neededTotal = Mathf.RoundToInt(stepRatio * countToAdd);

        if (neededTotal == 0)
            return null;

        return base.AddAttachmentCount(neededTotal);
    }

    public override List<Attachable> CreateAttachments ()
    {
        return base.CreateAttachments();
    }

    /// <summary>
    /// Pausing stops each page's tween, but the wrap checks in Update keep running.
    /// </summary>
    public void SetPaused(bool pause)
    {
        for (int i = 0; i < convChildren.Count; i++)
        {
            convChildren[i].SetTween(!pause);
        }
    }

    /// <summary>
    /// Wraps each page according to the sign of its x speed; a page with zero speed is never moved.
    /// Page positions are measured against the conveyor's own local x plus or minus
    /// screenWidthInWorld.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        for (Int32 i = 0; i < convChildren.Count; i++)
        {
            TranslateOverTime tweener = convChildren[i];

            if (tweener.XConst > 0)
            {
                // Moving right: once a page has travelled a full screen width past the conveyor
                // origin, it jumps to one width left of the other page, whose position already
                // carries the overshoot, so the gap stays seamless.
                Single distance = transform.localPosition.x + screenWidthInWorld - tweener.transform.localPosition.x;

                if (distance <= 0.0f)
                {   
                    Vector3 newPos = tweener.transform.localPosition;
                    newPos.x = convChildren[i == 0 ? 1 : 0].transform.localPosition.x - screenWidthInWorld;
                    newPos.y = OuterRadius;
                    tweener.transform.localPosition = newPos;
                }
            }
            else if (tweener.XConst < 0)
            {
                // Moving left mirrors the right-hand case: once a page is a full width left of the
                // conveyor's x, it jumps to one width right of the other page. With width 10, the
                // conveyor at 0 and pages at -10.1 and -0.1, the first page moves to 9.9.
                Single distance = transform.localPosition.x - screenWidthInWorld - tweener.transform.localPosition.x;

                if (distance >= 0.0f)
                {
                    Vector3 newPos = tweener.transform.localPosition;
                    newPos.x = convChildren[i == 0 ? 1 : 0].transform.localPosition.x + screenWidthInWorld;
                    newPos.y = OuterRadius;
                    tweener.transform.localPosition = newPos;
                }
            }
        }
    }
    #endregion
}

/// <summary>
/// Serializable settings for one conveyor: the cap and blocking flags, a CoreData object and a list
/// of attachment setups.
/// </summary>
[Serializable]
public class BlockerConveyorSetup : CoreSetup
{
    #region serialized fields
    [SerializeField]
    private Boolean capsOn;
    [SerializeField]
    private Boolean isAlwaysBlocking;
    [SerializeField]
    protected CoreData coreMemberData = null;
    [SerializeField]
	[Header("")][Header("       ")]
    List<AttachmentSetup> attachmentSetupData;
    #endregion

    #region nonserialized fields
    #endregion


    #region constructors
    public BlockerConveyorSetup() : base()
    {
        attachmentSetupData = new List<AttachmentSetup>();
    }

    /// <summary>
    /// Makes a new copy of each attachment setup, each of which must be a BlockerSetup for the
    /// cast. The CoreData object is shared with the source rather than copied.
    /// </summary>
    public BlockerConveyorSetup(BlockerConveyorSetup copy) : base()
    {
        attachmentSetupData = new List<AttachmentSetup>();

        for (Int32 i = 0;
            i < copy.attachmentSetupData.Count;
            i++)
        {
            attachmentSetupData.Add(new BlockerSetup((BlockerSetup)copy.attachmentSetupData[i]));
        }

        SetCoreMemberData(copy);

        capsOn = copy.capsOn;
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

    public Boolean IsAlwaysBlocking
    {
        get
        {
            return isAlwaysBlocking;
        }

        set
        {
            isAlwaysBlocking = value;
        }
    }

    public void DefaultInit()
    {
        if (coreMemberData == null)
            coreMemberData = new CoreData();

        coreMemberData.Init();
    }

    /// <summary>
    /// Requires coreMemberData to exist first, since it starts null; DefaultInit creates it.
    /// </summary>
    public void InitWithData(CoreSetup sampleData)
    {
        coreMemberData.Init(sampleData.CoreMemberData);
    }

    public CoreData CoreMemberData 
    {
        get { return coreMemberData; }
        set { coreMemberData = value; }
    }

    /// <summary>
    /// Sums each setup's own count, giving 0 for an empty list.
    /// </summary>
    public Int32 AttachmentCount
    {
        get
        {
            Int32 count = 0;

            for (Int32 i = 0;
                i < attachmentSetupData.Count;
                i++) 
            {
                count += attachmentSetupData[i].AttachmentCount;
            }

            return count;
        }
    }

    /// <summary>
    /// Creates the list through the helper if needed and returns the stored list itself, so
    /// callers' changes go straight into this setup; BlockerCoreSetup hands out a copy instead.
    /// </summary>
    public List<AttachmentSetup> AttachmentSetupData
    {
        get
        {
            attachmentSetupData = HelperMethods.InstantiateListIfNeeded<AttachmentSetup>(attachmentSetupData);

            return attachmentSetupData;
        }
    }
    #endregion
   

    /// <summary>
    /// Takes the source's CoreData reference, so later edits through either setup affect both.
    /// </summary>
    public void SetCoreMemberData(CoreSetup copy)
    {
        CoreMemberData = copy.CoreMemberData;
    }
}
