/*
 * Serializable setup for a funnel core: a CoreData plus a list of attachment setups. Copies
 * rebuild the list with a new FunnelSetup per entry but share the CoreData object. As a result,
 * edits to core data made through either setup show in both.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]    
public class FunnelCoreSetup : CoreSetup {
    [SerializeField]
    protected CoreData coreMemberData;

    [Header("")]
    [Header("       ")]
    [SerializeField]
    private List<AttachmentSetup> attachmentData; 

    public FunnelCoreSetup() 
        : base() {

        attachmentData = HelperMethods.InstantiateListIfNeeded(attachmentData, -1);
    }

    public FunnelCoreSetup(FunnelCoreSetup copy) {
        this.attachmentData = new List<AttachmentSetup>();
        for (int i = 0; i < copy.attachmentData.Count; i++) {
            // Entries are expected to be FunnelSetup; as turns any other type into null before the
            // FunnelSetup copy constructor sees it.
            attachmentData.Add(
                new FunnelSetup(copy.attachmentData[i] as FunnelSetup));
        }

        this.SetCoreMemberData(copy);
    }

    public void DefaultInit() {
        if (coreMemberData == null) {
            coreMemberData = new CoreData();
        }
        coreMemberData.Init();


        attachmentData = HelperMethods.InstantiateListIfNeeded(attachmentData, -1);
    }

    /// <summary>
    /// Only the core data is initialised from the sample; attachments are left as they are.
    /// </summary>
    public void InitWithData(CoreSetup sampleData) {
        if (coreMemberData == null) {
            coreMemberData = new CoreData();
        }
        coreMemberData.Init(sampleData.CoreMemberData);
    }

    public CoreData CoreMemberData { 
        get { return coreMemberData; } 
        set { coreMemberData = value;} 
    }

    public int AttachmentCount {
        get {
            int count = 0;
            for(int i = 0; i < attachmentData.Count; i++) {
                 // Sums each setup's own count rather than counting entries: setups with 3 and 2
                 // attachments give 5.
                 count += attachmentData[i].AttachmentCount;
            }
            return count;
        }
    }

    public List<AttachmentSetup> AttachmentSetupData { 
        get { 
            // Returns the field itself after the helper runs, so callers change this setup's list
            // directly.
            attachmentData = HelperMethods.InstantiateListIfNeeded(attachmentData, -1);
            return attachmentData;
        } 
    }

    public void SetCoreMemberData(FunnelCoreSetup copy) {
        attachmentData = new List<AttachmentSetup>();
        for (int i = 0; i < copy.AttachmentSetupData.Count; i++) {
            attachmentData.Add(
                new FunnelSetup(copy.AttachmentSetupData[i] as FunnelSetup));
        }
        this.CoreMemberData = copy.CoreMemberData;
    }
}
