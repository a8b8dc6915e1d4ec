/*
 * Draws one funnel attachment with Vectrosity: a wall line copied from the funnel's edge collider,
 * lid and backdrop arcs opened between the wall's ends, and a stack of concentric FunnelSegment
 * rings, one per unit of the funnel's TotalTarget, that show progress. BuildGeometry must run
 * after FunnelPhysics has placed the wall collider, because each builder reads the wall's points
 * and returns early while the wall is missing. SetFillCount then marks how many rings are full,
 * and LateUpdate redraws everything each frame. Clear removes the rings, lid and backdrop, so a
 * later BuildGeometry makes them again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using static Tools.Geo;
using Vectrosity;

public class FunnelGraphics : AttachmentGraphics
{
    #region fields
    #region background fields
    [Range(0.000001F, 5f)]
#pragma warning disable 0414 // private field assigned but not used.
    [SerializeField]
    private float edgeLineWidthWorld = 0.1f;
    [Range(0.01F, 5f)]
    [SerializeField]
    private float secsToFill = 0.3f;
    [Range(0.000001F, 5f)]
    [SerializeField]
    private float minmumSegmentFillWidthWorld = 0.01f;
    [Range(0.000001F, 5f)]
    [SerializeField]
    private int funnelFillerSegmentCount = 24;

    private float backDropRadius;
    private float backDropWidthWorld = 1.99F;
    private float backDropSidePaddingDegrees = 3F;
    private float lidWidthWorld = 1.99F;
    private float lidSidePaddingDegrees = 3F;

    private float lidRadius;

    /// <summary>
    /// Rings are ordered from the core outward, and ring i sits at InnerRadius plus i ring widths.
    /// ClearGeometry empties this list, and an empty list makes UpdateFunnelSegments build a new
    /// set.
    /// </summary>
    private List<FunnelSegment> funnelSegments = new List<FunnelSegment>();
#pragma warning restore 0414
    #endregion

    #region geometry
    /// <summary>
    /// BuildFunnelInnerSegmentation creates these through its ref parameter when they are null, and
    /// ClearGeometry sets them back to null.
    /// </summary>
    protected Circle vectorlineBackDrop;
    protected Circle vectorlineLid;
    
    /// <summary>
    /// When false, LateUpdate draws nothing, but the geometry is still built and kept.
    /// </summary>
    [SerializeField]
    private bool drawStuff = true;
    #endregion
    #endregion
    #region properties

    public Funnel Funnel
    {
        get
        {
            return this.Attachable as Funnel;
        }
    }

    /// <summary>
    /// Walks from Funnel to FunnelCore and returns null at the first missing link, so the width
    /// properties below can fall back to zero.
    /// </summary>
    public FunnelCoreGraphics FunnelCoreGraphics
    {
        get
        {
            if (this.Funnel != null)
            {
                if (this.Funnel.FunnelCore != null)
                {
                    return this.Funnel.FunnelCore.FunnelCoreGraphics;
                }
            }
            return null;
        }
    }

    public float EdgeLineWidthWorld
    {
        set
        {
            edgeLineWidthWorld = value;
        }
        get
        {
            return edgeLineWidthWorld;
        }
    }

    /// <summary>
    /// The world width is converted each time this is read, but BuildFunnelWalls reads it only when
    /// it first makes the wall line.
    /// </summary>
    public float EdgeLineWidthPixels
    {
        get
        {
            return Helper.GetWorldPointsToPixels (edgeLineWidthWorld);
        }
    }
    
	public float SecsToFill
	{
		set
		{
			this.secsToFill = value;
		}
		get
		{
			return this.secsToFill;
		}
	}
	
	public float MinimumFillLineWidthWorld
	{
		set 
		{
			minmumSegmentFillWidthWorld = value;
		}
		get 
		{
			return minmumSegmentFillWidthWorld;
		}
	}
	
	public int FunnelFillerSegmentCount
	{
		set
		{
			this.funnelFillerSegmentCount = value;
		}
		get
		{
			return this.funnelFillerSegmentCount;
		}
	}

	#region backdrop
	public float BackDropWidthWorld
	{
		set
		{
            backDropWidthWorld = value;
		}
		get
		{
            return backDropWidthWorld;
		}
	}

    public float BackDropWidthPixels
    {
        get
        {
            return Helper.GetWorldPointsToPixels(this.backDropWidthWorld);
        }
    }


    public float BackDropRadius
	{
		set
		{
            this.backDropRadius = value;
		}
        get
        {
            return this.backDropRadius;
        }
	}
	
	public float BackDropSidePaddingDegrees
	{
		set
		{
            this.backDropSidePaddingDegrees = value;
		}
		get
		{
            return this.backDropSidePaddingDegrees;
		}
	}

    /// <summary>
    /// The getter returns the configured alpha from CircleDef, not the value last set on the line.
    /// Setting it before the backdrop exists does nothing.
    /// </summary>
    public float BackDropAlpha
    {
        set
        {
            if (this.vectorlineBackDrop != null)
                this.vectorlineBackDrop.Alpha = value;
        }
        get
        {
            return CircleDef.BackDropAlpha;
        }
    }

    /// <summary>
    /// This property has only a setter. It recolours the wall line with the funnel's type colour at
    /// the given alpha by passing a one-element list to SetColors. It does nothing until
    /// BuildFunnelWalls has made the line.
    /// </summary>
    public override float Alpha
    {
        set
        {
            if (this.vectorLineWalls != null)
            {
                List<Color32> colour = new List<Color32>();
                Color col = PotionaryGame.GetColourForType(this.Funnel.ColourType);

                col.a = value;

                Color32 col32 = HelperMethods.ToColor32(col);

                colour.Add(col32);

                this.vectorLineWalls.SetColors(colour);
            }
        }
    }

	#endregion
	
	#region lid

	public float LidWidthWorld
	{
		set
		{
            this.lidWidthWorld = value;
		}
		get
		{
            return this.lidWidthWorld;
		}
	}

    public float LidWidthPixels
    {
        get
        {
            return Helper.GetWorldPointsToPixels(this.lidWidthWorld);
        }
    }

    public float LidRadius
	{
		set
		{
            this.lidRadius = value;
		}
        get
        {
            return this.lidRadius;
        }
	}
	
	public float LidSidePaddingDegrees
	{
		set
		{
            this.lidSidePaddingDegrees = value;
		}
		get
		{
            return this.lidSidePaddingDegrees;
		}
	}

    /// <summary>
    /// Works like BackDropAlpha: the getter reads CircleDef.LidAlpha, and the setter writes only to
    /// a lid that already exists.
    /// </summary>
    public float LidAlpha
    {
        set
        {
            if (this.vectorlineLid != null)
                this.vectorlineLid.Alpha = value;
        }
        get
        {
            return CircleDef.LidAlpha;
        }
    }

	#endregion

	public float MaximumFillLineWidthPixels
	{
		get
		{
            return (this.FunnelCoreGraphics == null) ? 0F : Helper.GetWorldPointsToPixels (this.FunnelCoreGraphics.OuterRadius);
		}
	}
	
	/// <summary>
	/// The value is the core's outer radius, not a width. BuildFunnelSegments shares the band
	/// between InnerRadius and this radius among the rings, and the value is zero while the core
	/// graphics are missing.
	/// </summary>
	public float MaximumFillLineWidthWorld
    {
        get
        {
            return (this.FunnelCoreGraphics == null) ? 0F : this.FunnelCoreGraphics.OuterRadius;
		}
	}
	
    public int SegmentCount
    {
        get
        {
            return funnelSegments == null ? 0 : funnelSegments.Count;
        }
    }
    #endregion

    #region functions

    /// <summary>
    /// Fills the first count rings and empties the rest, and ignores a count below zero or above
    /// SegmentCount. For five rings and a count of 2, rings 0 and 1 go to 1 and rings 2 to 4 go to
    /// 0. The second loop continues from the i where the first loop stopped.
    /// </summary>
    public void SetFillCount(int count, bool instant)
    {
        if (count >= 0 && count <= funnelSegments.Count)
        {
            int i = 0;

            for (; i < count; i++)
            {
                funnelSegments[i].SetFill(1F, instant);
            }
            for (; i < funnelSegments.Count; i++)
            {
                funnelSegments[i].SetFill(0F, instant);
            }
        }
    }

    #region utility
    public ColorWheelScriptableObject CircleDef
    {
        get
        {
            return this.Funnel.FunnelCore.FunnelCoreGraphics.CircleDef;
        }
    }

    private float OuterRimThickness{
        get
        {
            return this.Funnel.FunnelCore.OuterRimThickness;
        }
    }

    /// <summary>
    /// True only when the funnel's physics and its wall collider both exist.
    /// </summary>
    private bool Assert
    {
        get
        {
            return this.Funnel.FunnelPhysics != null && this.Funnel.FunnelPhysics.Wall != null;
        }
    }
	#endregion

	void Start()
	{
	}

	#region geometry
	protected override void Update()
	{
		base.Update();
	}

    /// <summary>
    /// Each frame draws, in a fixed order, the backdrop, the lid, every ring and then the walls.
    /// </summary>
    void LateUpdate()
	{
        if (drawStuff)
        {
            if (this.vectorlineBackDrop != null)
                this.vectorlineBackDrop.Draw();

            if (this.vectorlineLid != null)
                this.vectorlineLid.Draw();

            for (int i = 0; i < funnelSegments.Count; i++)
            {
                funnelSegments[i].Draw();
            }

            if (this.vectorLineWalls != null)
                this.vectorLineWalls.Draw();
        }
	}
	
	/// <summary>
	/// Clear this vector object geometry and set member pointer to null.
	/// </summary>
	public override void Clear()
	{
		base.Clear ();

		// Runs after base.Clear. It empties funnelSegments, so the next BuildGeometry rebuilds the
		// rings.
		ClearGeometry ();
	}

    /// <summary>
    /// Construct Vectrosity lines from attached physics geometry.
    /// </summary>
    protected override void BuildGeometry()
    {
        // The wall line is made only once. The lid and backdrop read the wall collider for their
        // cut-out, and the rings are built last.
        BuildFunnelWalls();
        BuildFunnelInnerSegmentation(FunnelElements.kLid, ref vectorlineLid);
        BuildFunnelInnerSegmentation(FunnelElements.kBackDrop, ref vectorlineBackDrop);

        // Builds the rings only when none exist and then refreshes each one, so calling
        // BuildGeometry again does not duplicate them.
        UpdateFunnelSegments();
    }

    /// <summary>
    /// Builds or rebuilds one arc, the lid or the backdrop, from the FunnelPart settings that
    /// CircleDef holds for the given element. It returns without drawing when the wall is missing,
    /// when no settings exist for that element, or when the wall has fewer than two edges (three
    /// points), because points 0 and 2 are read below. vObj is created only when it is null;
    /// otherwise the existing Circle is initialised again in place.
    /// </summary>
    private void BuildFunnelInnerSegmentation(FunnelElements funnelPartType, ref Circle vObj)
    {
        if (!Assert)
            return;

        ColorWheelScriptableObject.FunnelPart funnelDef = null;

        if (CircleDef != null)
        {
            if (CircleDef.funnelParts != null)
                CircleDef.funnelParts.TryGetValue(funnelPartType, out funnelDef);
        }
        
        if (funnelDef == null)
        {
            return;
        }

        EdgeCollider2D edgeCollider = this.Funnel.FunnelPhysics.Wall;

        if (edgeCollider.edgeCount < 2)
            return;

        if (vObj == null)
            vObj = new Circle();

        CircleData partData = new CircleData();
        partData.lineWidthWorld = funnelDef.widthWorld;
        partData.radius = funnelDef.radius;
        partData.circleType = funnelDef.wheelPart;
        partData.name = string.Format("Core {0} {1} {2} {3}", this.Funnel.Core.Index.ToString(), partData.circleType.ToString(), this.Funnel.Index.ToString (), funnelPartType.ToString ());
        partData.parent = this.Funnel.FunnelPhysics.transform;
		
        // The arc is drawn in the funnel's type colour, used as a solid colour with the part's
        // alpha.
        Color partColor = PotionaryGame.GetColourForType(this.Funnel.ColourType);
        partColor.a = funnelDef.alpha;
        partData.solidColour = partColor;
        partData.useSolidColour = true;
        partData.segments = funnelDef.segments;
        partData.alpha = funnelDef.alpha;
        
        partData.joinsType = Joins.Weld;
		
        List<Edge> cutOutInformation = new List<Edge>();
        
        // When the wall comes from FunnelPhysics.SetColliders, point 0 lies on the anticlockwise
        // side and is turned clockwise by sidePaddingDegrees, and point 2 is turned the other way.
        // Both ends therefore move toward the middle of the opening. The single edge from right to
        // left becomes the arc's cut-out.
        Vector2 leftEdge = Quaternion.AngleAxis(funnelDef.sidePaddingDegrees, -Vector3.forward) * edgeCollider.points[0];
        Vector2 rightEdge = Quaternion.AngleAxis(funnelDef.sidePaddingDegrees, Vector3.forward) * edgeCollider.points[2];
        cutOutInformation.Add(new Edge(rightEdge, leftEdge, 0));

        // The cut-out is registered between Init and Refresh, the same order that
        // FunnelSegment.BuildGeometry uses.
        vObj.Init(partData);
		
		vObj.AddCutOutInformation(cutOutInformation);
		
        vObj.Refresh(partData);
    }
	
	/// <summary>
	/// Makes the wall line once. Nothing happens if vectorLineWalls already exists or the wall is
	/// missing.
	/// </summary>
	private void BuildFunnelWalls()
	{
	    if (vectorLineWalls == null && this.Funnel.FunnelPhysics != null && this.Funnel.FunnelPhysics.Wall != null)
		{
            EdgeCollider2D wall = this.Funnel.FunnelPhysics.Wall;

			PointGroup points = new PointGroup();
            Color col = PotionaryGame.GetColourForType(this.Funnel.ColourType);

			points.col = col;
			
			List<Vector2> wallVectorPoints = new List<Vector2> ();
			
			wallVectorPoints.AddRange(wall.points);
			
			for (int i = 0; i < wall.pointCount; i++)
			{
                // Each collider point becomes a 3D point with z set to 10. The line is drawn
                // relative to the core's main physics node transform.
                points.points.Add(new Vector3(wallVectorPoints[i].x, wallVectorPoints[i].y, 10F));
			}
			
			// The pixel width comes from EdgeLineWidthPixels at build time. Later changes to
			// EdgeLineWidthWorld do not resize this line.
			VectorLine vlLine = new VectorLine(string.Format ("Core {0} {1} {2} ", this.Funnel.Core.Index.ToString (), WheelElements.kFunnelWalls.ToString(), this.Funnel.Index.ToString ()), points.points, EdgeLineWidthPixels, LineType.Continuous, Joins.Weld);
            vlLine.drawTransform = this.Funnel.FunnelCore.FunnelCorePhysics.MainPhysicsNode.transform;
			vlLine.color = HelperMethods.ToColor32 (points.col);
            vlLine.lineWidth = EdgeLineWidthPixels;
            vlLine.maxWeldDistance = 0.01F;
			vlLine.capLength = 0F;
			vlLine.material = VectrosityRendererInstance.Get.lineMaterial;
            vlLine.SetCanvas(VectrosityRendererInstance.Get.canv, true);
            vlLine.layer = 18;
			
			vectorLineWalls = vlLine;

            // Registers the line with the shared renderer instance under its name and the
            // kFunnelWalls element.
            VectrosityRendererInstance.RegisterVectrosityGameObject(new VectrosityRendererInstance.VectrosityRenderInfo(vectorLineWalls.name, WheelElements.kFunnelWalls, this.Funnel.FunnelCore.FunnelCorePhysics.MainPhysicsNode.transform));
		}
	}

    /// <summary>
    /// Makes TotalTarget rings that split the band from the core's InnerRadius to its outer radius
    /// evenly. With InnerRadius 1, an outer radius of 2 and TotalTarget 4, widthPer is 0.25, so the
    /// rings sit at radii 1, 1.25, 1.5 and 1.75, each with a maximum width of 0.25. With
    /// TotalTarget 0 the loop makes no rings.
    /// </summary>
    private void BuildFunnelSegments()
    {
        if (!Assert)
            return;

		float widthPer = (MaximumFillLineWidthWorld - this.Funnel.FunnelCore.InnerRadius) / this.Funnel.TotalTarget;

		for (int i = 0; i < this.Funnel.TotalTarget; i++)
		{
            Color potionColour = PotionaryGame.GetColourForType(this.Funnel.ColourType);
		
		    float hue, saturation, value;
			
			HelperMethods.RGBtoHSV (potionColour.r, potionColour.g, potionColour.b, out hue, out saturation, out value);
			// A colour with saturation under 0.1 counts as grey and gets a brightness ramp instead
			// of a saturation ramp.
			bool isGrayScale = saturation < 0.1f;

		    if (isGrayScale)
		    {
                // For grey, saturation stays 0 and brightness climbs from the colour's own value
                // toward 1 without reaching it. A value of 0.5 over 4 rings gives 0.5, 0.625, 0.75
                // and 0.875.
                float satStart = 0F;
                float satEnd = 0F;
                float saturationDiff = satEnd - satStart;
                float satOneIncrement = saturationDiff/this.Funnel.TotalTarget;

                float brightnessStart = value;
                float brightnessEnd = 1F;
		        float brightnessDiff = brightnessEnd - brightnessStart;
                float brightnessOneIncrement = brightnessDiff/this.Funnel.TotalTarget;

		        FunnelSegment segment = new FunnelSegment(i);

		        segment.HsvSaturationFactorDown = satStart + satOneIncrement*i;
		        segment.HsvValueFactorDown = brightnessStart + brightnessOneIncrement*i;

		        float distance = this.Funnel.FunnelCore.InnerRadius + widthPer*i;

		        // On a new segment the requested and drawn fills are both 0, so this call starts
		        // no animation and does not need the funnel that Init supplies later.
		        segment.SetFill(0F);
		        this.funnelSegments.Add(segment);

		        // Each ring is added to the list before its geometry is built. Its BuildGeometry
		        // reads the wall points and calls back into CreateCircle.
		        segment.Init(this.Funnel, minmumSegmentFillWidthWorld, widthPer, distance, SecsToFill, funnelFillerSegmentCount);
		        segment.BuildGeometry();
		    }
		    else
		    {
		        // For coloured types, saturation climbs from 0.4 toward 1 at full brightness. Over
		        // 4 rings this gives 0.4, 0.55, 0.7 and 0.85.
		        float satStart = 0.4F;
		        float satEnd = 1F;
		        float saturationDiff = satEnd - satStart;
		        float satOneIncrement = saturationDiff / this.Funnel.TotalTarget;

		        FunnelSegment segment = new FunnelSegment(i);
              
		        segment.HsvSaturationFactorDown = satStart + satOneIncrement * i;
		        segment.HsvValueFactorDown = 1F;

                float distance = this.Funnel.FunnelCore.InnerRadius + widthPer * i;

		        segment.SetFill(0F);
		        this.funnelSegments.Add(segment);

                segment.Init(this.Funnel, minmumSegmentFillWidthWorld, widthPer, distance, SecsToFill, funnelFillerSegmentCount);
		        segment.BuildGeometry();
		    }
		}
    }

    /// <summary>
    /// Update group of fillers according to radius and the rest.
    /// </summary>
    protected void UpdateFunnelSegments()
    {
        if (this.funnelSegments.Count == 0)
            BuildFunnelSegments();

        // RefreshGeometry rebuilds a ring only when its fill has changed since the ring was last
        // built.
        for (int i = 0; i < funnelSegments.Count; i++)
        {
            FunnelSegment filler = funnelSegments[i];

            filler.RefreshGeometry();
        }
    }

    /// <summary>
    /// Clear vectrosity structure.
    /// </summary>
    private void ClearGeometry()
    {
        // Clears each ring's arc before emptying the list. It then clears the lid and backdrop and
        // sets them to null, so BuildFunnelInnerSegmentation creates fresh Circles.
        for (int i = 0; i < funnelSegments.Count; i++)
            funnelSegments[i].Clear();

        funnelSegments.Clear();

        if (vectorlineBackDrop != null)
        {
            vectorlineBackDrop.Clear();
            vectorlineBackDrop = null;
        }

        if (vectorlineLid != null)
        {
            vectorlineLid.Clear();
            vectorlineLid = null;
        }
    }

    /// <summary>
    /// Initialises a Circle from the definition and gives it an empty cut-out list.
    /// FunnelSegment.BuildGeometry calls this and then adds its own cut-out.
    /// </summary>
    public Circle CreateCircle(CircleData definition)
    {
        Circle nc = new Circle();

        nc.Init(definition);

        RebuildCircle(nc);

        return nc;
    }

    /// <summary>
    /// Returns on null; otherwise it only passes an empty cut-out list.
    /// </summary>
    private void RebuildCircle(Circle circle)
    {
        if (circle == null)
            return;

        List<Edge> cutOutInformation = new List<Edge>();

        circle.AddCutOutInformation(cutOutInformation);
    }

    #endregion
    #endregion
}
