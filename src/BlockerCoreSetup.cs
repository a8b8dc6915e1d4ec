/*
 * Serializable settings for a BlockerCore: cap and blocking flags, a shared CoreData object and a
 * list of blocker setups. The copy constructor makes new blocker setups but shares the source's
 * CoreData, and AttachmentCount sums the counts of all setups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BlockerCoreSetup : CoreSetup
{
    #region serialized fields
    [SerializeField]
    private Boolean capsOn;
    [SerializeField]
    private Boolean isAlwaysBlocking;
    [SerializeField]
    protected CoreData coreMemberData = null;
    [SerializeField]
	[Header("       ")][Header("")]
	List<BlockerSetup> attachmentSetupData;
    #endregion

    #region nonserialized fields
    #endregion


    #region constructors
    public BlockerCoreSetup() : base()
    {
        attachmentSetupData = new List<BlockerSetup>();
    }
    
    public BlockerCoreSetup(BlockerCoreSetup copy) : base()
    {
        attachmentSetupData = new List<BlockerSetup>();

        for (Int32 i = 0;
            i < copy.attachmentSetupData.Count;
            i++)
        {
            attachmentSetupData.Add( new BlockerSetup( copy.attachmentSetupData[i] ) );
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
    /// Requires coreMemberData to exist first, from DefaultInit or an assigned CoreMemberData,
    /// since it starts null.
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
    /// Returns a new list holding the same setups. Adding or removing items through it leaves the
    /// stored list unchanged, while edits to the setups themselves carry through.
    /// </summary>
    public List<AttachmentSetup> AttachmentSetupData
    {
        get
        {
			attachmentSetupData = HelperMethods.InstantiateListIfNeeded<BlockerSetup>(attachmentSetupData);

			return new List<AttachmentSetup>(attachmentSetupData.ToArray());
        }
    }
    #endregion

    #region methods
    /// <summary>
    /// Takes the source's CoreData reference, so both setups then edit the same object.
    /// </summary>
    public void SetCoreMemberData(CoreSetup copy)
    {
        CoreMemberData = copy.CoreMemberData;
    }
    #endregion
}
