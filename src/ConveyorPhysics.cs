/*
 * Physics companion of a BlockerConveyor. When enabled it asks the conveyor to set up blocker
 * physics, and it keeps the first attachment physics pool passed to it. DistanceFromBottom reads
 * and writes the conveyor's OuterRadius.
 */
using System;
using UnityEngine;

public class ConveyorPhysics : MonoBehaviour 
{
    [SerializeField]
    protected BlockerConveyor conveyor;

    [SerializeField]
    protected AttachmentPhysicsPool myAttachmentPhysicsPool;

    protected TranslateOverTime[] leadingTransforms;

    #region constructors
    public ConveyorPhysics () {}
    #endregion

    #region properties

    public Single DistanceFromBottom
	{
		get
		{ 
			return conveyor.OuterRadius;
		}

		set
		{
			conveyor.OuterRadius = value;
		}
	}

    /// <summary>
    /// Gathered from the conveyor's hierarchy on first use and cached, so pages added later are not
    /// included.
    /// </summary>
    public TranslateOverTime[] LeadingTransforms
    {
        get
        {
            if (leadingTransforms == null)
            {
                leadingTransforms = conveyor.GetComponentsInChildren<TranslateOverTime>();
            }

            return leadingTransforms;
        }
    }
    #endregion

    #region methods
    /// <summary>
    /// Ignores a null pool and every pool after the first.
    /// </summary>
    public void SetAttachmentPhysicsPool (AttachmentPhysicsPool pool)
    {
        if (myAttachmentPhysicsPool != null ||
            pool == null)
        {
            return;
        }

        myAttachmentPhysicsPool = pool;
    }

	public virtual void Set(Boolean setAs)
	{
        gameObject.SetActive (setAs);
    }

    void OnEnable ()
    {
        if (conveyor != null)
        {
            conveyor.SetAttachmentPhysics ();
        }
    }

    /// <summary>
    /// Turns every collider on this object and on its active children on or off.
    /// </summary>
    public virtual void SetComponents(Boolean setAs)
    {
        Collider2D[] colliders = GetComponentsInChildren<Collider2D>();

        for (Int32 i = 0;
            i < colliders.Length;
            i++)
        {
            colliders[i].enabled = setAs;
        }
    }

	void Start () 
	{
    }

    void Update()
    {
    }
    #endregion
}
