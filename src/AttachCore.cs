/*
 * Abstract MonoBehaviour that lays out a ring of Attachable children around a core and keeps them
 * in sync with level data. Attachments come from an AttachablePool, or from a Resources prefab
 * when no pool is set, and are spaced evenly by angle at a distance of outerBorder from the
 * centre. Level settings arrive through SetCoreMemberData and are read back through
 * GetCoreMemberData. Init runs from the pool's OnGet: it subscribes to the Messenger and collects
 * existing child attachables. Reset runs from OnReturn and OnDestroy: it unsubscribes, returns or
 * destroys every attachment and restores default field values. Incoming events are matched against
 * event arrays taken from the core data, and can shuffle attachments or toggle movement on a child
 * mover.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AttachCore : MonoBehaviour, IPoolable<AttachCore>, IEventListener {

  [SerializeField]
  private Transform mainCore;

  [SerializeField]
  private Transform physicsCore;

  [SerializeField]
  private Transform visualCore;

  /// <summary>
  /// Stays -1 until SetCoreMemberData assigns this core's position in the level data.
  /// </summary>
  [SerializeField]
  private int index = -1;

  [SerializeField]
  protected bool switchColours;

  [SerializeField]
  protected float switchColourInterval;

  /// <summary>
  /// Passed by ref to every attachment in SetAttachments; GetCoreMemberData overwrites it with the
  /// first attachment's local scale.
  /// </summary>
  protected Vector2 attachmentScale;

  [Range(0, 360)]
  [SerializeField]
  protected float attachmentAngleSize;

  [SerializeField]
  protected string attachmentPrefabPath = "Prefabs/Funnel";

  [SerializeField]
  protected List<Attachable> attachments = new List<Attachable>();

  [Range(-10, 10)]
  [SerializeField]
  protected float outerBorder = 1f;

  /// <summary>
  /// Target number of attachments. CreateAttachments only grows the list toward this value, so
  /// lowering it leaves extra attachments in place unless RemoveAttachments runs first, as
  /// SetAttachmentCount does when destroyAllAndRebuild is true.
  /// </summary>
  [SerializeField]
  protected int attachmentCount;

  /// <summary>
  /// Makes Init run once per pool cycle, so the listener is not added twice; Reset clears it.
  /// </summary>
  protected bool inited = false;

  [SerializeField]
  protected PotionaryGame gamePanel;

  protected CorePhysics corePhysics;

  protected List<Vectrosity.VectorLine> debugVectorLines = new List<Vectrosity.VectorLine>();

  /// <summary>
  /// Event lists copied from CoreData; a null array matches no event in CheckIncomingEvent.
  /// </summary>
  private Events[] switchColourEvents;
  private Events[] shuffleAttachmentEvents;
  private Events[] constantSpeedEvents;
  private Events[] variableSpeedFlipEvents;
  private Events[] directionFlipEvents;

  /// <summary>
  /// When myPool is null, attachments are instantiated from attachmentPrefabPath and destroyed
  /// outright instead of returned; the physics pool is handled the same way, independently.
  /// </summary>
  protected AttachablePool myPool;
  protected AttachmentPhysicsPool myAttachmentPhysicsPool;

  [Range(0.05f, 1)]
  [SerializeField]
  protected float debugDrawAccuracy = 1;

  protected bool debugDrawGeometry;

  /// <summary>
  /// The base core has no inner radius: the getter returns 0 and the setter discards the value.
  /// </summary>
  public virtual float InnerRadius
  {
    get
    {
      return 0;
    }

    set
    {

    }
  }

  public int Index
  {
    get
    {
      return this.index;
    }

  }

  public virtual float OuterRadius
  {
    get
    {
      return this.outerBorder;
    }

    set
    {
      this.outerBorder = value;
    }
  }

  public Transform MainCore
  {
    get
    {
      return this.mainCore;
    }
  }

  public Transform PhysicsCore
  {
    get
    {
      return this.physicsCore;
    }
  }

  public Transform VisualCore
  {
    get
    {
      return this.visualCore;
    }
  }

  public float AttachmentAngleSize
  {
    get
    {
      return this.attachmentAngleSize;
    }

  }

  /// <summary>
  /// Fetched from PhysicsCore on first access and cached.
  /// </summary>
  public CorePhysics CorePhysics
  {
    get
    {
      if (this.corePhysics == null)
      {
        this.corePhysics = this.PhysicsCore.GetComponent<CorePhysics>();
      }

      return this.corePhysics;
    }
  }

  public void SetAttachablePool(AttachablePool pool)
  {
    this.myPool = pool;
  }

  /// <summary>
  /// Passing false clears the graphics of every attachment; passing true does nothing in this base
  /// class.
  /// </summary>
  public virtual void Set(bool setAs)
  {
    if (!setAs)
    {
      for (int i = 0; i < this.attachments.Count; i++)
      {
        this.attachments[i].ClearGraphics();

      }
    }
  }

  #region "IPoolable"

  /// <summary>
  /// Init runs before activation, so the listener and attachment list are ready when the object
  /// appears.
  /// </summary>
  public virtual void OnGet()
  {
    this.Init();

    this.gameObject.SetActive(true);
  }

  /// <summary>
  /// Uses the cached field rather than the lazy property, so a core whose physics was never fetched
  /// skips the joint clear instead of forcing a lookup.
  /// </summary>
  public virtual void OnReturn()
  {
    if (this.corePhysics != null)
    {
      this.corePhysics.ClearJoints();
    }

    this.gameObject.SetActive(false);
    this.Reset();
  }

  public AttachCore Item
  {
    get
    {
      return this;
    }
  }

  #endregion "IPoolable"

  protected virtual void Init()
  {
    if (this.inited)
    {
      return;
    }

    Messenger.AddListener(this, Events.kBallRetrieved);

    this.FindExistingAttachmentComponents();

    this.UpdateAttachments();

    this.inited = true;
  }
  /// <summary>
  /// Sets fields to level-neutral defaults: outerBorder 0, angle size 45 and scale (1,1).
  /// </summary>
  public virtual void Reset()
  {
    Messenger.RemoveListener(this);

    this.RemoveAttachments();
    this.switchColours = false;
    this.switchColourInterval = 0;
    this.outerBorder = 0;
    this.attachmentCount = 0;
    this.attachmentScale = Vector3.one;
    this.attachmentAngleSize = 45;
    this.inited = false;

    for (int i = 0; i < this.debugVectorLines.Count; i++)
    {
      var line = this.debugVectorLines[i];
      // Destroy nulls only the local copy, so the list is cleared afterwards to drop the stale
      // entries.
      Vectrosity.VectorLine.Destroy(ref line);
    }

    this.debugVectorLines.Clear();
  }

  protected virtual void Update()
  {
    this.DrawDebugLines();
  }
  /// <summary>
  /// Copies one core's entry from the level data onto this object and its transform, then hands
  /// this core to data.RegisterEventListener.
  /// </summary>
  public virtual void SetCoreMemberData(int index, ref CoreData data)
  {
    this.index = index;
    this.outerBorder = data.AttachmentDistance;
    this.transform.localScale = data.Scale;
    this.transform.localPosition = data.Position;

    this.attachmentScale = data.AttachmentScale;
    this.attachmentAngleSize = data.AttachmentAngleSize;

    this.switchColourInterval = data.SwitchColourInterval;

    this.switchColourEvents = data.SwitchColourEvents;
    this.shuffleAttachmentEvents = data.ShuffleAttachmentEvents;
    this.constantSpeedEvents = data.ConstantSpeedEvents;
    this.variableSpeedFlipEvents = data.VariableSpeedFlipEvents;
    this.directionFlipEvents = data.DirectionFlipEvents;

    data.RegisterEventListener(this);
  }
  /// <summary>
  /// Builds a fresh CoreData from the current transform and spacing. Attachment scale is written
  /// only when a first attachment exists, and the same assignment also updates
  /// this.attachmentScale. Event arrays and the colour interval are not written back.
  /// </summary>
  public virtual void GetCoreMemberData(out CoreData data)
  { 
    data = new CoreData();
    data.Init();
    data.AttachmentDistance = this.outerBorder;
    data.AttachmentAngleSize = this.attachmentAngleSize;
    data.Scale = this.transform.localScale;
    data.Position = this.transform.localPosition;

    if (attachments.Count > 0 && attachments[0] != null)
    {
      data.AttachmentScale = this.attachmentScale = this.attachments[0].transform.localScale;
    }
  }

  /// <summary>
  /// Divides a full turn evenly by attachmentCount; e.g. 4 attachments give segments of PI/2,
  /// placing them at 0, 90, 180 and 270 degrees. The core's rotation is reset first so the angles
  /// are measured from an unrotated core.
  /// </summary>
  protected virtual void SetAttachments()
  {
    float segmentAngle = Mathf.PI * 2f / this.attachmentCount;
    this.transform.rotation = Quaternion.identity;

    for (int a = 0; a < this.attachments.Count; a++)
    {
      Attachable attachment = this.attachments[a];
      attachment.SetRotationAndOrigin(segmentAngle * a, this.outerBorder, ref this.attachmentScale);
    }
  }
  /// <summary>
  /// A negative countToAdd lowers the target but removes nothing. The returned list holds only the
  /// attachments created by this call.
  /// </summary>
  public virtual List<Attachable> AddAttachmentCount(int countToAdd)
  {
    this.attachmentCount += countToAdd;

    return this.CreateAttachments();
  }
  /// <summary>
  /// A zero target removes every attachment and returns null. Otherwise the list is rebuilt from
  /// the current children, topped up to attachmentCount, and every attachment, old and new, is laid
  /// out again. Only the new ones are returned.
  /// </summary>
  public virtual List<Attachable> CreateAttachments()
  {
    if (this.attachmentCount == 0)
    {
      this.RemoveAttachments();
      return null;
    }

    this.FindExistingAttachmentComponents();

    List<Attachable> created = new List<Attachable>();

    while (this.attachmentCount - this.attachments.Count> 0)
    {
      Attachable attachment = this.CreateAttachable();
      created.Add(attachment);
      this.attachments.Add(attachment);
    }

    this.SetAttachmentTransforms();

    return created;
  }

  /// <summary>
  /// Renumbers each attachment to its list position and recolours it from its goal.
  /// </summary>
  public void UpdateAttachments(bool shuffle = false)
  {
    for (int i = 0; i < attachments.Count; i++)
    {
      attachments[i].Index = i;
      attachments[i].UpdateGraphics();
    }
  }

  public virtual void UpdateOutput()
  {

  }

  /// <summary>
  /// Unlike CreateAttachments, returns the whole attachment list, not just the newly created
  /// entries.
  /// </summary>
  public List<Attachable> SetAttachmentCount(bool destroyAllAndRebuild, int count)
  {
    if (destroyAllAndRebuild)
    {
      this.RemoveAttachments();
    }

    this.attachmentCount = count;

    this.CreateAttachments();

    return this.attachments;
  }

  /// <summary>
  /// Replaces the list with the Attachable components found under this object; by Unity's default,
  /// inactive children such as returned pool items are not included.
  /// </summary>
  protected void FindExistingAttachmentComponents()
  {
    this.attachments.Clear();

    Attachable[] components = this.GetComponentsInChildren<Attachable>();
    this.attachments.AddRange(components);
  }
  /// <summary>
  /// Physics and the attachable are disposed separately, each to its own pool or by immediate
  /// destroy when that pool is absent.
  /// </summary>
  protected virtual void ReturnItemToPool(Attachable attachment)
  {
    if (myAttachmentPhysicsPool == null)
    {
      if (attachment.Physics != null)
      {
        DestroyImmediate(attachment.Physics.gameObject);
      }
    }
    else
    {
      myAttachmentPhysicsPool.ReturnItem(attachment.Physics);
    }

    if (myPool == null)
    {
      DestroyImmediate(attachment.gameObject);
    }
    else
    {
      myPool.ReturnItem(attachment);
    }

  }
  /// <summary>
  /// Returns every tracked attachment and zeroes the target count. A second pass then destroys any
  /// active Attachable still under this object that the list did not hold.
  /// </summary>
  public void RemoveAttachments()
  {
    for (int i = 0; i < attachments.Count; i++)
    {
      if(attachments[i] != null)
      {
        this.ReturnItemToPool(attachments[i]);
      }

      this.attachments[i] = null;
    }

    this.attachments.Clear();

    this.attachmentCount= 0;

    Attachable[] children = this.GetComponentsInChildren<Attachable>();
    for (int a = 0; children != null && a < children.Length; a++)
    {
      DestroyImmediate(children[a].gameObject);
    }
  }

  /// <summary>
  /// Lays attachments out first, then renumbers and recolours them.
  /// </summary>
  public void SetAttachmentTransforms()
  {
    this.SetAttachments();

    this.UpdateAttachments(true);
  }
  /// <summary>
  /// Without a pool, loads the prefab, suffixes its name with the current list count and parents it
  /// to MainCore. It returns null when the load does not yield a GameObject or the instance has no
  /// Attachable. With a pool, the item is taken at zero position and unit scale under MainCore.
  /// </summary>
  protected Attachable CreateAttachable()
  {
    Attachable attachment = null;

    if(this.myPool == null)
    {
      Object prefab = Resources.Load(attachmentPrefabPath);
      GameObject instanceGO = Object.Instantiate(prefab) as GameObject;

      if (instanceGO == null)
      {
        return null;
      }

      // With three attachments already listed, a Funnel prefab instance is named "Funnel(Clone)
      // 3".
      instanceGO.name = string.Format("{0} {1}", instanceGO.name, this.attachments.Count);
      attachment = instanceGO.GetComponent<Attachable>();
      if (attachment == null)
      {
        return null;
      }
      attachment.transform.SetParent(this.MainCore);
    }
    else
    {
      IPoolable<Attachable> pooledAttachable = this.myPool.GetItem(this.MainCore, Vector2.zero, Vector3.one);
      attachment = pooledAttachable.Item;
    }
    return attachment;
  }
  /// <summary>
  /// Each event list is checked independently, so one event can trigger several of the actions
  /// below.
  /// </summary>
  public virtual void OnIncomingEvent(Events eventID, EventData data)
  {
    switch (eventID)
    {
      case Events.kBallRetrieved:
        {
          this.UpdateAttachments();
          break;
        }
    }

    if (this.CheckIncomingEvent(eventID, data, this.switchColourEvents))
    {
    }

    if (this.CheckIncomingEvent(eventID, data, this.shuffleAttachmentEvents))
    {
      // Reorders the list only; attachment Index values keep their old numbers until
      // UpdateAttachments next runs, for example on kBallRetrieved.
      Helper.Shuffle<Attachable>(this.attachments);
    }

    if (this.CheckIncomingEvent(eventID, data, this.constantSpeedEvents))
    {
      // A TransformOverTime child is preferred. TransformRigidbody2D is used only when none
      // exists, and only the first found of either is toggled.
      TransformOverTime transform = this.GetComponentInChildren<TransformOverTime>();
      if (transform != null)
      {
        transform.ToggleConstantMove();
      }
      else
      {
        TransformRigidbody2D rigTransform = this.GetComponentInChildren<TransformRigidbody2D>();
        if (rigTransform != null)
        {
          rigTransform.ToggleConstantMove();
        }
      }
      
    }

    if (this.CheckIncomingEvent(eventID, data, this.variableSpeedFlipEvents))
    {
      TransformOverTime transform = this.GetComponentInChildren<TransformOverTime>();
      if (transform != null)
      {
        transform.ToggleVariableMove();
      }
      else
      {
        TransformRigidbody2D rigTransform = this.GetComponentInChildren<TransformRigidbody2D>();
        if (rigTransform != null)
        {
          rigTransform.ToggleVariableMove();
        }
      }
    }

    if (this.CheckIncomingEvent(eventID, data, this.directionFlipEvents))
    {
      TransformOverTime transform = this.GetComponentInChildren<TransformOverTime>();
      if (transform != null)
      {
        transform.FlipDirection();
      }
      else
      {
        TransformRigidbody2D rigTransform = this.GetComponentInChildren<TransformRigidbody2D>();
        if (rigTransform != null)
        {
          rigTransform.FlipDirection();
        }
      }
    }
  }

  /// <summary>
  /// Linear membership test of eventID in memberEvents; false for a null array.
  /// </summary>
  private bool CheckIncomingEvent(Events eventID, EventData data, Events[] memberEvents)
  {
    if (memberEvents != null)
    {
      for (int i = 0; i < memberEvents.Length; i++)
      {
        if (eventID == memberEvents[i])
        {
          return true;
        }
      }
    }

    return false;
  }

  protected virtual void OnDestroy()
  {
    this.Reset();
  }


  /// <summary>
  /// The setter always forwards the value to CorePhysics, but toggles the debug lines only when the
  /// value actually changes.
  /// </summary>
  public bool DebugDrawGeometry
  {
    get
    {
      return this.debugDrawGeometry;
    }

    set
    {
      this.CorePhysics.DebugDrawGeometry = value;
      if(value != this.debugDrawGeometry)
      {
        for (int i = 0; i < this.debugVectorLines.Count; i++)
        {
          this.debugVectorLines[i].active = value;
        }
      }

      this.debugDrawGeometry = value;
    }
  }

  /// <summary>
  /// Passing false both hides and destroys the debug lines, so they must be built again before they
  /// can be shown.
  /// </summary>
  private void ActivateDebugDraw(bool setAs)
  {
    if (this.debugVectorLines.Count != 0)
    {
      for (int i = 0; i < this.debugVectorLines.Count; i++)
      {
        this.debugVectorLines[i].active = setAs;
      }

      if (!setAs)
      {
        for (int i = 0; i < this.debugVectorLines.Count; i++)
        {
          var vectorLine = this.debugVectorLines[i];
          Vectrosity.VectorLine.Destroy(ref vectorLine);
        }
        this.debugVectorLines.Clear();
      }
    }
  }

  /// <summary>
  /// Hook called every frame from Update; the base class draws nothing.
  /// </summary>
  protected virtual void DrawDebugLines()
  {

  }
  

}
