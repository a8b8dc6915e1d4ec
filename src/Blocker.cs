/*
 * Attachable that acts as a gate for the ball. Its wall collider becomes solid on block events and
 * a trigger on unblock events, and the blocker turns itself off once its goal needs no more
 * passes. Init finds the owning BlockerCore or BlockerConveyor, caches the ball's collider,
 * subscribes to kPassedThroughBlocker plus its configured events, and registers with the memento
 * caretaker; Reset undoes both registrations. A memento holds only CurrentSuccessCount, and
 * OriginatorUpdate recomputes visibility from the goal.
 */
using UnityEngine;

public class Blocker : Attachable, MementoPattern.IOriginator, IEventListener
{
  private bool capsOn;

  private Collider2D toBlockOrNot;

  [SerializeField]
  private System.Collections.Generic.List<Events> blockEvents;

  [SerializeField]
  private System.Collections.Generic.List<Events> unBlockEvents;
  private RectTransform rectTransform;
  private bool isAlwaysBlocking;

  /// <summary>
  /// Caps are drawn through BlockerGraphics, so graphics must be set before calling this.
  /// </summary>
  public void SetCaps(bool setTo)
  {
    this.BlockerGraphics.SetCaps(setTo);
    capsOn = setTo;
  }

  public bool CapsOn
  {
    get
    {
      return capsOn;
    }
  }

  /// <summary>
  /// Shown while the goal still has remaining targets, or when it has no target at all. For
  /// example, TotalTarget 3 with 0 remaining hides it, while TotalTarget 0 shows it. A goal must be
  /// linked.
  /// </summary>
  public void OriginatorUpdate()
  {
    //if we have a goal we know if we should draw it or not
    //otherwise, just refresh it each level (start at the level he was made in as well)
    this.Set((this.commonGoal.TotalTarget > 0 && this.commonGoal.RemainingTargetCount > 0) || this.commonGoal.TotalTarget == 0);
  }

  public MementoPattern.Memento RecordMemento()
  {
    return new BlockerMemento(this.CurrentSuccessCount);
  }

  /// <summary>
  /// Mementos of any other type are ignored.
  /// </summary>
  public void RevertToMemento(MementoPattern.Memento restoreTo)
  {
    if (restoreTo.MyType != Helper.ToInt(Constants.MementoType.kBlocker))
    {
      return;
    }

    BlockerMemento casted = restoreTo as BlockerMemento;
    this.CurrentSuccessCount = casted.CurrentSuccessCount;
  }

  [SerializeField]
  public BlockerPhysics BlockerPhysics
  {
    get
    {
      return this.physics as BlockerPhysics;
    }

    set
    {
      this.physics = value;
    }
  }

  public BlockerGraphics BlockerGraphics
  {
    get
    {
      return this.graphics as BlockerGraphics;
    }

    set
    {
      this.graphics = value;
    }
  }

  public class BlockerMemento : MementoPattern.Memento
  {
    private int currentSuccessCount;

    /// <summary>
    /// Stamps the memento with the frame it was recorded on.
    /// </summary>
    public BlockerMemento(int currentSuccessCount) : base(Helper.ToInt(Constants.MementoType.kBlocker))
    {
      this.frameCount = Time.frameCount;
      this.currentSuccessCount = currentSuccessCount;
    }

    public int CurrentSuccessCount
    {
      get
      {
        return currentSuccessCount;
      }
    }
  }

  public RectTransform RectTransform
  {
    get
    {
      if (this.rectTransform == null)
      {
        this.rectTransform = this.GetComponent<RectTransform>();
      }

      return rectTransform;
    }
  }

  public bool IsAlwaysBlocking
  {
    get
    {
      return this.isAlwaysBlocking;
    }

    set
    {
      this.isAlwaysBlocking = value;
    }
  }

  public override void EnableGraphics()
  {
    if (this.BlockerPhysics != null && this.BlockerGraphics != null)
    {
      this.BlockerGraphics.RefreshGraphics();
    }
  }

  /// <summary>
  /// Toggles the physics object and either refreshes or clears the drawing; both BlockerPhysics and
  /// BlockerGraphics must be set.
  /// </summary>
  private void Set(bool enabled)
  {
    this.BlockerPhysics.gameObject.SetActive(enabled);
    if (enabled)
    {
      this.EnableGraphics();
    }
    else
    {
      this.BlockerGraphics.Clear();
    }
  }

  #region monobehaviour

  private void Update()
  {
  }

  #endregion monobehaviour

  /// <summary>
  /// base.Init nulls core, so it is looked up again here: BlockerCore first, then BlockerConveyor.
  /// </summary>
  protected override void Init()
  {
    base.Init();

    this.core = this.GetComponentInParent<BlockerCore>();
    if (this.core == null)
    {
      this.core = this.GetComponentInParent<BlockerConveyor>();
    }

    if(toBlockOrNot == null)
    {
      Ball ball = PotionaryGame.GetBall();
      toBlockOrNot = ball.GetComponent<Collider2D>();
    }

    blockEvents = HelperMethods.InstantiateListIfNeeded<Events>(this.blockEvents, -1);
    unBlockEvents = HelperMethods.InstantiateListIfNeeded<Events>(this.unBlockEvents, -1); ;

    Messenger.AddListener(this, Events.kPassedThroughBlocker);

    if(this.blockEvents != null)
    {
      for (int i = 0; i < blockEvents.Count; i++)
      {
        Messenger.AddListener(this, blockEvents[i]);
      }
    }

    if (this.unBlockEvents != null)
    {
      for (int i = 0; i < unBlockEvents.Count; i++)
      {
        Messenger.AddListener(this, unBlockEvents[i]);
      }
    }

    walls = gameObject.GetComponents<Collider2D>();
    MementoPattern.CareTaker.RegisterOriginator(this);

  }

  protected override void Reset()
  {
    base.Reset();

    Messenger.RemoveListener(this);
    MementoPattern.CareTaker.DeRegisterOriginator(this);
  }

  #region pooling

  /// <summary>
  /// Shares the source's goal, so both blockers are linked to, and counted by, the same Goal.
  /// </summary>
  public void CloneFrom(Blocker toClone, int newIndex)
  {
    this.SetGoal(toClone.commonGoal);
    this.isVisible = toClone.isVisible;
    this.Index = newIndex;
  }

  public override void OnGet()
  {
    base.OnGet();
    // Pooled blockers are reset to unit scale after the base activation.
    this.transform.localScale = Vector3.one;
  }

  public override void OnReturn()
  {
    base.OnReturn();
  }

  #endregion pooling

  private void OnDestroy()
  {
    this.Reset();
  }

  /// <summary>
  /// true makes the wall solid so it blocks the ball; false turns it into a trigger the ball passes
  /// through.
  /// </summary>
  private void SetCollider(bool on)
  {
    if (this.BlockerPhysics == null)
    {
      return;
    }

    EdgeCollider2D wall = this.BlockerPhysics.Wall;
    wall.isTrigger = !on;
  }

  /// <summary>
  /// The event carries the index of the blocker passed, so only the matching blocker counts it. The
  /// error is only logged and execution continues. A pass is counted only when the goal has a
  /// target, and the blocker switches off when no targets remain.
  /// </summary>
  private void OnPassThroughBlocker(EventData data)
  {
    int index = data.GetData<int>();
    if (this.Index == index)
    {
      if (this.commonGoal == null || this.commonGoal.Assert == false)
      {
        Debug.LogError(string.Format("Blocker {0} has a null common goal or null goalBluePrint", this.Index));
      }
      if (this.commonGoal.TotalTarget > 0)
      {
        this.CurrentSuccessCount++;

        if(this.commonGoal.RemainingTargetCount == 0)
        {
          this.Set(false);
        }
      }
    }
  } 

  /// <summary>
  /// Events without data are ignored entirely, including block events that do not use the data.
  /// </summary>
  public void OnIncomingEvent(Events eventID, EventData data)
  {
    if(data == null)
    {
      return;
    }

    if (eventID == Events.kPassedThroughBlocker)
    {
      this.OnPassThroughBlocker(data);
    }

    if(this.blockEvents != null)
    {
      for (int i = 0; i < blockEvents.Count; i++)
      {
        if (eventID == blockEvents[i])
        {
          SetCollider(true);
        }
      }
    }

    if (this.unBlockEvents != null)
    {
      for (int i = 0; i < unBlockEvents.Count; i++)
      {
        if (eventID == unBlockEvents[i])
        {
          // Unblock events carry a colour type. The wall opens only when this blocker is not
          // always-blocking and the colour matches its goal or is a joker.
          int colType = data.GetData<int>();
          if(this.isAlwaysBlocking == false && this.IsColourType(colType))
          {
            SetCollider(false);
          }
          else
          {
            

          }
        }
      }
    }
  }
}
