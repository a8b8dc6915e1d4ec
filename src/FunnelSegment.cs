/*
 * Holds one progress ring of a funnel: a Circle arc whose line width grows from a minimum to a
 * maximum as its fill goes from 0 to 1. SetFill records the requested fill and either redraws at
 * once or starts CRSegmentFill on the funnel, which moves the fill there over secsToFill.
 * normFilled is the requested fill and normActualFill is the fill last turned into geometry.
 * GetCircleData returns null while the two match, so RefreshGeometry rebuilds only after a change.
 * FunnelGraphics calls SetFill, then Init, then BuildGeometry, before any Draw.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FunnelSegment 
{
    #region fields
    private Circle fillerArc;

	private Funnel funnel;

	private float segmentFillMaxWidth = 1F;
	
	private float segmentFillMinWidth;
	
	private float secsToFill = 1F;
	
	private int index;

    private float hsvSaturationFactor = 1F;
    private float hsvValueFactor = 1F;

    /// <summary>
    /// The requested fill, kept within 0 to 1 by SetFill and UpdateFill.
    /// </summary>
    [Range(0.0F, 1.0F)]
    [SerializeField]
	private float normFilled;
	
	/// <summary>
	/// The fill used for the arc's last CircleData. The animation starts from this value.
	/// </summary>
	private float normActualFill;

	/// <summary>
	/// Set while CRSegmentFill runs. SetFill starts nothing else during that time.
	/// </summary>
	private bool fillingUp;

    private float radius;

    private int segmentFillerSegCount = 24;
    #endregion
    #region properties

    public FunnelSegment(int index)
    {
        this.index = index;
    }

	public float SegmentFillMinWidth
	{
		get
		{
			return segmentFillMinWidth;
		}
	}
	
	public float SegmentFillMinWidthPixels
	{
		get
		{
			return Helper.GetWorldPointsToPixels (segmentFillMinWidth);
		}
	}

    public int Index
    {
        set
        {
            index = value;
        }
        get
        {
            return index;
        }
    }

    

	public float SegmentFillMaxWidth
	{
		get
		{
			return  segmentFillMaxWidth;
		}
	}

	public float SegmentFillMaxWidthPixels
	{
		get
		{
			return Helper.GetWorldPointsToPixels (segmentFillMaxWidth);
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
	
	public float NormFilled
	{
		get
		{
			return normFilled;
		}
	}

    /// <summary>
    /// FunnelGraphics sets these from a per-ring ramp. GetCircleData uses them as the ring colour's
    /// absolute saturation and value and keeps only the hue of the type colour.
    /// </summary>
    public float HsvSaturationFactorDown
    {
        set
        {
            this.hsvSaturationFactor = value;
        }
        get
        {
            return this.hsvSaturationFactor;
        }
    }

    public float HsvValueFactorDown
    {
        set
        {
            this.hsvValueFactor = value;
        }
        get
        {
            return this.hsvValueFactor;
        }
    }
    #endregion

    #region functions
    /// <summary>
    /// Ignores a null funnel. Otherwise it stores the width range, the ring radius, the animation
    /// time and the arc's segment count.
    /// </summary>
    public void Init(Funnel parentFunnel, float segmentFillMinWidth, float segmentFillMaxWidth, float radius, float secsToFill, int segmentFillerSegCount)
	{
	    if (parentFunnel == null)
            return;

	    funnel = parentFunnel;

		this.segmentFillMaxWidth = segmentFillMaxWidth;
		this.segmentFillMinWidth = segmentFillMinWidth;
        this.radius = radius;
        this.secsToFill = secsToFill;
        this.segmentFillerSegCount = segmentFillerSegCount;
	}

	/// <summary>
	/// Nothing happens when the clamped request matches the drawn fill or when an animation is
	/// already running. With instant set, the ring is redrawn right away.
	/// </summary>
	public void SetFill(float norm, bool instant = false)
	{
		normFilled = Mathf.Clamp (norm, 0F, 1F);

		if (!fillingUp)
		{
			if (!Mathf.Approximately (normFilled, normActualFill)) 
			{
				// The animation runs from the fill last drawn to the one requested.
				if (!instant)
				    funnel.StartCoroutine (CRSegmentFill());
				else
					UpdateFill(normFilled);
			}
		}
	}

	private void UpdateFill(float norm)
	{
		normFilled = Mathf.Clamp (norm, 0F, 1F);

		RefreshGeometry();
	}

    public void Draw()
    {
        fillerArc.Draw();
    }

    public void Clear()
    {
        if (fillerArc != null)
            fillerArc.Clear();
    }
    #endregion

    #region geometric
    /// <summary>
    /// Returns null when the fill has not changed, unless force is set. The width interpolates
    /// between the limits: a minimum of 0.01, a maximum of 0.25 and a fill of 0.5 give 0.01 + 0.24
    /// * 0.5 = 0.13.
    /// </summary>
    private CircleData GetCircleData(bool force = false)
    {
        if (!force && Mathf.Approximately(normFilled, normActualFill))
            return null;


        CircleData circleDef = new CircleData();
        circleDef.circleType = WheelElements.kFunnelSegment;
        circleDef.name = string.Format("Core {0} Funnel {1} {2} {3}", funnel.Core.Index, funnel.Index.ToString(), circleDef.circleType, index.ToString());
        circleDef.parent = funnel.FunnelPhysics.transform;

        Color potionColour = PotionaryGame.GetColourForType(funnel.ColourType);

        float hue;

        float sat;

        float val;

        HelperMethods.RGBtoHSV(potionColour.r, potionColour.g, potionColour.b, out hue, out sat, out val);

        HelperMethods.HSVtoRGB(out potionColour.r, out potionColour.g, out potionColour.b, hue, hsvSaturationFactor, HsvValueFactorDown);

        circleDef.solidColour = potionColour;
        circleDef.useSolidColour = true;
        circleDef.lineWidthWorld = SegmentFillMinWidth + (SegmentFillMaxWidth - SegmentFillMinWidth) * normFilled;
        circleDef.radius = this.radius;
        circleDef.segments = this.segmentFillerSegCount;

        // Recording the fill here means the next unforced call sees no change until normFilled
        // moves.
        normActualFill = normFilled;

        return circleDef;
    }

    /// <summary>
    /// Builds the arc with forced data, then cuts it between wall points 2 and 0 using the funnel's
    /// opening angle.
    /// </summary>
    public void BuildGeometry()
    {
        CircleData circleDef = GetCircleData(true);

        Circle fill = funnel.FunnelGraphics.CreateCircle(circleDef);

        System.Collections.Generic.List<Tools.Geo.Edge> cutOutInformation = null;

        cutOutInformation = HelperMethods.InstantiateListIfNeeded(cutOutInformation, -1);

        var points = new System.Collections.Generic.List<Vector2>(funnel.FunnelPhysics.Wall.points);

        if (points != null) 
            cutOutInformation.Add(new Tools.Geo.Edge(points[2], points[0], funnel.FunnelPhysics.AngleOpening));
		
        fillerArc = fill;

        fillerArc.Init(circleDef);
		fillerArc.AddCutOutInformation(cutOutInformation);
        fillerArc.Refresh(circleDef);
    }

    /// <summary>
    /// The start and target are captured once, so a request made during the run does not change
    /// where it ends. The final UpdateFill lands exactly on the target.
    /// </summary>
    public IEnumerator CRSegmentFill()
    {
        fillingUp = true;

        float timeElapsed = 0;
        float fromFill = normActualFill;
        float toFill = normFilled;

        // Time is measured from the first frame, so the ring reaches the requested fill in about
        // secsToFill seconds whatever the frame rate.
        while (timeElapsed <= secsToFill)
        {
            timeElapsed += Time.deltaTime;

            // With 0.3 seconds to fill from 0 to 1, the fill is about 0.5 once 0.15 seconds have
            // passed.
            UpdateFill(fromFill + (toFill - fromFill) * Mathf.Clamp01(timeElapsed/secsToFill));

            yield return new WaitForEndOfFrame();
        }

        UpdateFill(toFill);

        fillingUp = false;
    }

    /// <summary>
    /// Returns until BuildGeometry has made the arc, and also when the fill is unchanged. Otherwise
    /// it refreshes the arc's data and radius.
    /// </summary>
    public void RefreshGeometry()
    {
        if (fillerArc == null)
            return;

        CircleData circleDef = GetCircleData();

        if (circleDef == null)
            return;

        fillerArc.Refresh(circleDef);
        fillerArc.RefreshRadius(circleDef.radius);
    }
    #endregion
}
