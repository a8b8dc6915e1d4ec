/*
 * Serializable blueprints for a row of attachments, holding a count and a prefab path; FunnelSetup
 * and BlockerSetup add only constructors. Every constructor and Setup set goalSetup to null, so
 * copying a setup never carries its goal blueprint over.
 */
using UnityEngine;

[System.Serializable]
public class FunnelSetup : AttachmentSetup
{
  /// <summary>
  /// The base constructor already uses the Funnel path; it is set again here explicitly.
  /// </summary>
  public FunnelSetup() : base()
  {
    this.attachmentPrefabPath = "Prefabs/Funnel";
  }

  public FunnelSetup(string attachmentPrefabPath) : base(attachmentPrefabPath)
  {
  }

  public FunnelSetup(FunnelSetup copy) : base(copy)
  {
    this.attachmentPrefabPath = copy.attachmentPrefabPath;
  }
}

[System.Serializable]
public class BlockerSetup : AttachmentSetup
{

  public BlockerSetup(string attachmentPrefabPath) : base(attachmentPrefabPath)
  {
  }

  public BlockerSetup(BlockerSetup copy) : base(copy)
  {
    this.attachmentPrefabPath = copy.attachmentPrefabPath;
  }
}

/// <summary>
/// blueprint of all core types
/// </summary>
[System.Serializable]
public class AttachmentSetup
{
  public GoalBluePrint goalSetup;

  [SerializeField]
  protected int attachmentCount;

  public int AttachmentCount
  {
    get
    {
      return this.attachmentCount;
    }
  }
  
  /// <summary>
  /// Non-public and without [SerializeField], so Unity does not serialize it; only the constructors
  /// and Setup change it.
  /// </summary>
  protected string attachmentPrefabPath = "Prefabs/Funnel";

  public AttachmentSetup()
  {
    this.goalSetup = null;
  }

  public AttachmentSetup(string attachmentPrefabPath)
  {
    this.attachmentPrefabPath = attachmentPrefabPath;
    this.goalSetup = null;
  }

  public AttachmentSetup(AttachmentSetup copy)
  {
    this.attachmentCount = copy.attachmentCount;
    this.attachmentPrefabPath = copy.attachmentPrefabPath;
    this.goalSetup = null;
  }

  /// <summary>
  /// Copies into an existing instance instead of creating one, and like the copy constructor drops
  /// the goal blueprint.
  /// </summary>
  public void Setup(AttachmentSetup copy)
  {
    this.attachmentCount = copy.attachmentCount;
    this.attachmentPrefabPath = copy.attachmentPrefabPath;
    this.goalSetup = null;
  }
}
