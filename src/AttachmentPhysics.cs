/*
 * Abstract, pooled physics side of an attachment, holding its Rigidbody2D and EdgeCollider2D wall.
 * Subclasses override SetColliders and Clear. The opening angle is read through the linked
 * attachment's core. Both pool callbacks leave the object inactive and unlinked, so the caller
 * must activate it and assign Attachment after taking it from the pool.
 */
using UnityEngine;

public abstract class AttachmentPhysics : MonoBehaviour, IPoolable<AttachmentPhysics>
{
  [SerializeField]
  protected Rigidbody2D rigidB;

  [SerializeField]
  protected EdgeCollider2D wall;

  [SerializeField]
  protected Attachable attachment;

  [Range(0, 30)]
  [SerializeField]
  protected int pointsPerRadian = 10;

  public Rigidbody2D Rigidbody2D
  {
    get
    {
      if (this.rigidB == null)
      {
        this.rigidB = this.GetComponent<Rigidbody2D>();
      }

      return this.rigidB;
    }
  }

  public EdgeCollider2D Wall
  {
    get
    {
      return this.wall;
    }
  }

  public Attachable Attachment
  {
    get
    {
      return this.attachment;
    }

    // Set-once link: an assignment is ignored while an attachment is already linked, and the pool
    // callbacks null it so the object can be linked again.
    set
    {
      if (this.attachment == null)
      {
        this.attachment = value;
      }
    }
  }

  public int PointsPerRadian
  {
    get
    {
      return this.pointsPerRadian;
    }

    set
    {
      this.pointsPerRadian = value;
    }
  }

  /// <summary>
  /// The base only warns about a zero opening angle; subclasses build the actual colliders.
  /// </summary>
  public virtual void SetColliders(Vector2 centrePoint, float openingAngle, float outerRadius)
  {
    if (Mathf.Approximately(openingAngle, 0))
    {
      Debug.LogWarning("warning, attachment opening angle is 0");
    }
  }

  public float AngleOpening
  {
    get
    {
      // Returns 0 when not linked to an attachment or when that attachment has no core.
      if (this.Attachment != null && this.Attachment.Core != null)
      {
        return this.Attachment.Core.AttachmentAngleSize;
      }

      return 0;
    }
  }
  public virtual void Clear()
  {

  }

  #region "IPoolable"

  public virtual AttachmentPhysics Item
  {
    get
    {
      return this;
    }
  }

  public virtual void OnGet()
  {
    this.gameObject.SetActive(false);
    this.attachment = null;

    this.transform.rotation = Quaternion.identity;
    this.transform.localScale = Vector3.one;
  }

  public virtual void OnReturn()
  {
    this.gameObject.SetActive(false);
    this.attachment = null;
    this.transform.rotation = Quaternion.identity;
  }

  #endregion "IPoolable"
}
