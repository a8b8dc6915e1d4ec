/*
 * Abstract pooled component for one item on a core's ring. It is tinted by the colour of its Goal
 * and placed on a circle by SetRotationAndOrigin. The goal link is two-way: SetGoal registers this
 * item with the goal and Reset unlinks it. Colour, remaining and total counts are read through the
 * goal, falling back to -1 or 0 when there is none. Init runs from Start and from the pool's
 * OnGet, while OnReturn resets and deactivates the object.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public abstract class Attachable : MonoBehaviour, IPoolable<Attachable>
{
  [SerializeField]
  protected AttachCore core;

  [SerializeField]
  protected AttachmentGraphics graphics;

  [SerializeField]
  protected AttachmentPhysics physics;

  [SerializeField]
  protected Collider2D[] walls;

  [Range(0, 1)]
  [SerializeField]
  private float alpha = 0.7f;

  [SerializeField]
  private SpriteRenderer sprRenderer;

  /// <summary>
  /// Stays -1 until the owning core numbers its attachments.
  /// </summary>
  private int index = -1;

  protected bool isVisible = true;

  private float localAngleDegs;

  protected Goal commonGoal;

  private int currentSuccessCount;

  public AttachCore Core
  {
    get
    {
      return core;
    }
  }

  public AttachmentGraphics Graphics
  {
    get
    {
      if (this.graphics == null)
      {
        this.graphics = this.GetComponentInChildren<AttachmentGraphics>();
      }

      return this.graphics;
    }
  }

  public AttachmentPhysics Physics
  {
    get
    {
      return this.physics;
    }
  }

  public SpriteRenderer Renderer
  {
    get
    {
      if (this.sprRenderer == null)
      {
        this.sprRenderer = this.GetComponent<SpriteRenderer>();
      }

      return this.sprRenderer;
    }
  }

  public float Alpha
  {
    get
    {
      return this.alpha;
    }

    // Stores the alpha and applies it to the sprite and to the graphics child; UpdateGraphics also
    // reuses this alpha when recolouring.
    set
    {
      this.alpha = value;

      Color c = this.Renderer.color;
      c.a = this.alpha;

      if (this.Renderer != null)
      {
        this.Renderer.color = c;
      }

      if (this.Graphics != null)
      {
        this.graphics.Alpha = value;
      }
    }
  }

  public float LocalAngleDegs
  {
    get
    {
      return this.localAngleDegs;
    }
  }

  public int Index
  {
    get
    {
      return this.index;
    }

    set
    {
      this.index = value;
    }
  }

  public bool IsVisible
  {
    get
    {
      return this.isVisible;
    }
  }

  /// <summary>
  /// -1 when no goal is linked.
  /// </summary>
  public int ColourType
  {
    get
    {
      return (this.commonGoal != null) ? this.commonGoal.ColourType : -1;
    }
  }

  public Goal GetGoal()
  {
    return this.commonGoal;
  }

  public int CurrentSuccessCount
  {
    get
    {
      return this.currentSuccessCount;
    }

    set
    {
      //increasing
      if(this.currentSuccessCount < value)
      {
        this.currentSuccessCount = value;
      }
      //decreasing
      else
      {
        this.currentSuccessCount = value;
      }
    }
  }

  public int RemainingTargetCount
  {
    get
    {
      if(this.commonGoal != null)
      {
        return this.commonGoal.RemainingTargetCount;
      }
      return 0;
    }
  }

  public int TotalTarget
  {
    get
    {
      if (this.commonGoal != null)
      {
        return this.commonGoal.TotalTarget;
      }
      return 0;

    }
  }

  public virtual void EnableGraphics()
  {
  }

  /// <summary>
  /// A joker colour matches any attachable that has a goal; without a goal the result is false even
  /// for a joker.
  /// </summary>
  public bool IsColourType(int colourType)
  {
    if (this.commonGoal != null)
    {
      return (this.commonGoal.ColourType == colourType || PotionaryGame.IsJokerBall(colourType));
    }
    return false;
  }

  protected virtual void Start()
  {
    this.Init();
  }

  /// <summary>
  /// Clears the core reference, so subclasses must find their core again after calling this. walls
  /// takes every Collider2D on this same object.
  /// </summary>
  protected virtual void Init()
  {
    sprRenderer = this.GetComponent<SpriteRenderer>();
    this.core = null;
    this.CurrentSuccessCount = 0;
    this.walls = this.gameObject.GetComponents<Collider2D>();
  }

  /// <summary>
  /// The goal is unlinked before the field is nulled so the goal stops counting this item.
  /// ClearPhysics also drops the physics reference, so a pooled item starts with none.
  /// </summary>
  protected virtual void Reset()
  {
    this.index = -1;
    this.localAngleDegs = 0; ;
    this.walls = null;

    this.CurrentSuccessCount = 0;

    if(this.commonGoal != null)
    {
      this.commonGoal.RemoveAttachableLink(this);
    }

    this.commonGoal = null;

    this.ClearGraphics();
    this.ClearPhysics();
  }

  public Attachable Item
  {
    get
    {
      return this;
    }
  }

  public virtual void OnGet()
  {
    this.Init();

    this.gameObject.SetActive(true);
  }

  public virtual void OnReturn()
  {
    this.Reset();

    this.gameObject.SetActive(false);
  }

  public virtual void ClearGraphics()
  {
    if (this.graphics != null)
    {
      this.graphics.Clear();
    }
  }

  public virtual void ClearPhysics()
  {
    if (this.physics != null)
    {
      this.physics.Clear();
    }

    this.physics = null;
  }
    
  /// <summary>
  /// Unlinks from the old goal first, so only the goal set here counts this attachable.
  /// </summary>
  public virtual void SetGoal(Goal goal)
  {
    if (commonGoal != null && commonGoal != goal)
    {
      commonGoal.RemoveAttachableLink(this);
    }
    commonGoal = goal;
    if (goal != null)
    {
      commonGoal.AddAttachableLink(this);
      this.UpdateGraphics();
    }

  }

  /// <summary>
  /// Leaves the colour unchanged when no goal is linked.
  /// </summary>
  public void UpdateGraphics()
  {
    if (commonGoal != null)
    {
      Color col = PotionaryGame.GetColourForType(commonGoal.ColourType);
      col.a = this.alpha;
      this.Renderer.color = col;
    }
  }

  /// <summary>
  /// Places the item on a circle of radius distanceToCentre. For example, PI/2 radians at distance
  /// 2 gives 90 degrees, and rotating up by 90 degrees about z gives localPosition (-2, 0, 0). The
  /// orientation is set to a z rotation of angleDegs, and localAngleDegs records it.
  /// </summary>
  public virtual void SetRotationAndOrigin(float atRotationRads, float distanceToCentre, ref Vector2 scale)
  {
    this.transform.localPosition = Vector3.zero;
    this.transform.localScale = scale;
    float angle = atRotationRads;
    float angleDegs = angle * Mathf.Rad2Deg;
    this.transform.rotation = Quaternion.identity;
    this.transform.Rotate(Vector3.zero);
    this.transform.RotateAround(Vector3.zero, Vector3.forward, angleDegs);
    Vector3 newPosition = Vector3.up * distanceToCentre;
    newPosition = Quaternion.AngleAxis(angleDegs, Vector3.forward) * newPosition;
    this.transform.localPosition = newPosition;
    this.localAngleDegs = angleDegs;
  }

  /// <summary>
  /// Moves the item without touching its rotation or localAngleDegs.
  /// </summary>
  public void SetTranslationAndOrigin(Vector3 directionAndLengthFromOrigin)
  {
    this.transform.localPosition = directionAndLengthFromOrigin;
  }

}
