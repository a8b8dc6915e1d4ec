/*
 * Abstract drawing side of an attachment: subclasses supply BuildGeometry and the Alpha setter.
 * Update rebuilds the geometry once whenever scheduleRefresh is set, then clears the flag. Init
 * runs on the first enable and schedules that first build. Clear deregisters the walls line from
 * the renderer and destroys it.
 */
using UnityEngine;

public abstract class AttachmentGraphics : MonoBehaviour
{
  [SerializeField]
  protected Attachable attachable;

  protected bool firstDraw = true;

  protected bool inited;

  protected bool scheduleRedraw = true;

  protected bool scheduleRefresh = true;

  public bool redraw;

  protected Vectrosity.VectorLine vectorLineWalls;

  public bool ScheduleRedraw
  {

    get
    {
      return scheduleRedraw;
    }
    set
    {
      scheduleRedraw = value;
    }
  }

  public bool ScheduleRefresh
  {
    get
    {
      return scheduleRefresh;
    }
    set
    {
      scheduleRefresh = value;
    }
  }

  /// <summary>
  /// Sets both flags; in this class only scheduleRefresh causes the rebuild in Update.
  /// </summary>
  public void RefreshGraphics()
  {
    this.scheduleRedraw = this.scheduleRefresh = true;
  }

  public Attachable Attachable
  {
    get
    {
      return this.attachable;
    }
  }

  public virtual void Init()
  {
    if (this.inited)
    {
      return;
    }

    this.scheduleRefresh = true;
    this.redraw = true;
    this.inited = true;
  }

  private void OnEnable()
  {
    this.Init();
  }

  public virtual void Clear()
  {
    if (vectorLineWalls != null)
    {
      // Deregistration reads the line's name, so it must happen before the line is destroyed.
      VectrosityRendererInstance.DeRegisterVectrosityGameObject(new VectrosityRendererInstance.VectrosityRenderInfo(this.vectorLineWalls.name, WheelElements.kFunnelWalls, null));
      Vectrosity.VectorLine.Destroy(ref this.vectorLineWalls);
    }
  }

  protected virtual void Update()
  {
    if (this.scheduleRefresh)
    {
      this.BuildGeometry();
      this.scheduleRefresh = false;
    }
  }

  private float GetDistance(Vector2 v1, Vector2 v2)
  {
    return (v2 - v1).magnitude;
  }

  public abstract float Alpha { set; }
  protected abstract void BuildGeometry();
  /// <summary>
  /// Only sets redraw, which this class does not read itself.
  /// </summary>
  public void ScheduleUpdate()
  {
    this.redraw = true;
  }
}
