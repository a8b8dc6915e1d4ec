/*
 * Holds tunable drawing settings for a colour wheel as a ScriptableObject asset. These cover
 * segment lines, funnel filler timing and widths, segment counts, per-element draw indices and
 * per-part funnel definitions. Backdrop and lid settings are not fields but properties that read
 * and write FunnelPart entries in funnelParts; they return 0 and ignore writes when the entry is
 * absent. Pixel-width properties convert world-unit values through Helper.GetWorldPointsToPixels
 * on each read, and Init resets fields to defaults and registers draw indices.
 */
using UnityEngine;

public class ColorWheelScriptableObject : ScriptableObject
{
	/// <summary>
	/// Range attributes only constrain Inspector editing; values set through the properties or Init
	/// are not clamped.
	/// </summary>
	[SerializeField]
	[Header("Inner Lines Protruding Outwards")]
	[Range(0, 128)]
	private int wheelSegmentLineCount;
	[SerializeField]
	[Range(0, 3f)]
	private float wheelSegmentLineLength;
	[Range(0, 5)]
	public float wheelSegmentLineWidthCentreWorld;
	/// <summary>
	/// Passed to the same world-to-pixel conversion as the centre width, so it is held in world
	/// units.
	/// </summary>
	[Range(0, 10f)]
    public float wheelSegmentLineWidthRim;
	public ColorWheelDefinitionsDictionary circleDefinitions;

	/// <summary>
	/// Capped at one second in the Inspector; Init restores the default of 1.
	/// </summary>
	[Range(0f, 1f)]
	[Header("Funnel Filler Time")]
    public float secsToFillSegment = 1f;

    [Header("Funnel Wall Thickness")]
    [Range(0.000001f, 2f)]
    public float funnelGfxEdgeWidthWorld = 0.1f;
    
	[Range(0.000001f, 2f)]
    [Header("Funnel Filler Empty Thickness")]
    public float minmumSegmentFillWidthWorld = 0.1f;

    [Header("Funnel Filler Segment Count")]
    [Range(3, 256)]
    public int funnelFillerSegmentCount = 24;

    /// <summary>
    /// Keyed by FunnelElements. The backdrop and lid properties below only work once kBackDrop and
    /// kLid entries are present, since a freshly created dictionary holds none.
    /// </summary>
    public FunnelElementsDefinitionsDictionary funnelParts = new FunnelElementsDefinitionsDictionary();

    [Header("Blocker GFX Segment Count")]
    [Range(3, 256)]
    public int blockerSegmentCount = 24;

	public bool innerSegmentation = true;
	public bool rimSegmentation = true;

	public bool reDraw = true;

	public WheelElementIndexing wheelElementDrawIndices = new WheelElementIndexing ();

    /// <summary>
    /// Resets the asset to defaults. The backdrop and lid assignments only take effect if
    /// funnelParts already holds those entries, and wheelSegmentLineLength is left unchanged.
    /// </summary>
    public void Init()
    {
        wheelSegmentLineCount = 0;
        wheelSegmentLineWidthCentreWorld = 0.1f;
        wheelSegmentLineWidthRim = 1f;
        secsToFillSegment = 1f;
        funnelGfxEdgeWidthWorld = 0.1f;
        minmumSegmentFillWidthWorld = 0.1f;
        funnelFillerSegmentCount = 24;
        blockerSegmentCount = 24;

        BackDropWidthWorld = 0.1f;
        BackDropRadius = 2f;
        BackDropSidePaddingDegrees = 0.1f;
        BackDropAlpha = 0.5f;

        LidWidthWorld = 0.1f;
        LidRadius = 2f;
        LidSidePaddingDegrees = 0.1f;
        LidAlpha = 0.5f;

        innerSegmentation = false;
        rimSegmentation = false;
        reDraw = true;

        // Gives each of the nine wheel elements a distinct index, from 9 for the outer rim down to
        // 1 for the blocker.
        wheelElementDrawIndices.Add(WheelElements.kOuterRim, 9);
        wheelElementDrawIndices.Add(WheelElements.kCentreCircle, 8);
        wheelElementDrawIndices.Add(WheelElements.kFunnelWalls, 7);
        wheelElementDrawIndices.Add(WheelElements.kFunnelSegment, 6);
        wheelElementDrawIndices.Add(WheelElements.kFunnelBackdrop, 5);
        wheelElementDrawIndices.Add(WheelElements.kOutwardLines, 4);
        wheelElementDrawIndices.Add(WheelElements.kInnerCircle, 3);
        wheelElementDrawIndices.Add(WheelElements.kInnerFillerCircle, 2);
        wheelElementDrawIndices.Add(WheelElements.kBlocker, 1);
    }

	/// <summary>
	/// Plain accessor exposing the private serialized count, so code can change it while the
	/// Inspector still edits the field.
	/// </summary>
	public int WheelSegmentLineCount
	{
		get { return wheelSegmentLineCount; }
		set { wheelSegmentLineCount = value; }
	}

	public float WheelSegmentLineLength
	{
		get { return wheelSegmentLineLength; }
		set { wheelSegmentLineLength = value; }
	}

    /// <summary>
    /// Converted on each read rather than cached, so edits to the world width take effect at once.
    /// </summary>
    public float WheelSegmentLineWidthCentrePixels
    {
        get { return Helper.GetWorldPointsToPixels(wheelSegmentLineWidthCentreWorld); }
    }

    public float WheelSegmentLineWidthRimPixels
    {
        get { return Helper.GetWorldPointsToPixels(wheelSegmentLineWidthRim); }
    }

    /// <summary>
    /// Geometry of one funnel part: width and radius in world units, side padding in degrees
    /// (negative values allowed down to -45), alpha from 0 to 1, and a segment count of at least 3
    /// in the Inspector.
    /// </summary>
    [System.Serializable]
    public class FunnelPart
    {
        public WheelElements wheelPart;

        [Range(0.000001f, 5f)]
        public float widthWorld = 2f;
        [Range(0.000001f, 5f)]
        public float radius = 0.000001f;
        [Range(-45f, 179f)]
        public float sidePaddingDegrees = -3f;
        [Range(0f, 1f)]
        public float alpha = 0.225f;

        [Range(3, 256)]
        public int segments = 24;
    }

    /// <summary>
    /// Looks up the kBackDrop entry on each access. With no entry the getter yields 0 and the
    /// setter discards the value, so setting and then reading returns 0.
    /// </summary>
    public float BackDropWidthWorld
    {
        get
        {
            FunnelPart backDropDefinition = null;
            if(funnelParts.TryGetValue(FunnelElements.kBackDrop, out backDropDefinition))
            {
                return backDropDefinition.widthWorld;
            }
            return 0f;
        }
        set
        {
            FunnelPart backDropDefinition = null;
            if (funnelParts.TryGetValue(FunnelElements.kBackDrop, out backDropDefinition))
            {
                backDropDefinition.widthWorld = value;
            }
        }
    }

    /// <summary>
    /// Derived from BackDropWidthWorld, so it is also 0 when no backdrop entry exists.
    /// </summary>
    public float BackDropWidthPixels
    {
        get { return Helper.GetWorldPointsToPixels(BackDropWidthWorld); }
    }

    public float BackDropRadius
    {
        get
        {
            FunnelPart backDropDefinition = null;
            if (funnelParts.TryGetValue(FunnelElements.kBackDrop, out backDropDefinition))
            {
                return backDropDefinition.radius;
            }
            return 0f;
        }
        set
        {
            FunnelPart backDropDefinition = null;
            if (funnelParts.TryGetValue(FunnelElements.kBackDrop, out backDropDefinition))
            {
                backDropDefinition.radius = value;
            }
        }
    }

    public float BackDropSidePaddingDegrees
    {
        get
        {
            FunnelPart backDropDefinition = null;
            if (funnelParts.TryGetValue(FunnelElements.kBackDrop, out backDropDefinition))
            {
                return backDropDefinition.sidePaddingDegrees;
            }
            return 0f;
        }
        set
        {
            FunnelPart backDropDefinition = null;
            if (funnelParts.TryGetValue(FunnelElements.kBackDrop, out backDropDefinition))
            {
                backDropDefinition.sidePaddingDegrees = value;
            }
        }
    }

    public float BackDropAlpha
    {
        get
        {
            FunnelPart backDropDefinition = null;
            if (funnelParts.TryGetValue(FunnelElements.kBackDrop, out backDropDefinition))
            {
                return backDropDefinition.alpha;
            }
            return 0f;
        }
        set
        {
            FunnelPart backDropDefinition = null;
            if (funnelParts.TryGetValue(FunnelElements.kBackDrop, out backDropDefinition))
            {
                backDropDefinition.alpha = value;
            }
        }
    }


    /// <summary>
    /// The lid properties mirror the backdrop ones but look up kLid.
    /// </summary>
    public float LidWidthWorld
    {
        get
        {
            FunnelPart lidDefinition = null;
            if (funnelParts.TryGetValue(FunnelElements.kLid, out lidDefinition))
            {
                return lidDefinition.widthWorld;
            }
            return 0f;
        }
        set
        {
            FunnelPart lidDefinition = null;
            if (funnelParts.TryGetValue(FunnelElements.kLid, out lidDefinition))
            {
                lidDefinition.widthWorld = value;
            }
        }
    }

    /// <summary>
    /// Like the backdrop pixel width, this is 0 when funnelParts has no kLid entry.
    /// </summary>
    public float LidWidthPixels
    {
        get { return Helper.GetWorldPointsToPixels(LidWidthWorld); }
    }

    public float LidRadius
    {
        get
        {
            FunnelPart lidDefinition = null;
            if (funnelParts.TryGetValue(FunnelElements.kLid, out lidDefinition))
            {
                return lidDefinition.radius;
            }
            return 0f;
        }
        set
        {
            FunnelPart lidDefinition = null;
            if (funnelParts.TryGetValue(FunnelElements.kLid, out lidDefinition))
            {
                lidDefinition.radius = value;
            }
        }
    }

    /// <summary>
    /// Padding is stored per part, so the lid and backdrop can be padded differently, even though
    /// Init writes 0.1 degrees to both.
    /// </summary>
    public float LidSidePaddingDegrees
    {
        get
        {
            FunnelPart lidDefinition = null;
            if (funnelParts.TryGetValue(FunnelElements.kLid, out lidDefinition))
            {
                return lidDefinition.sidePaddingDegrees;
            }
            return 0f;
        }
        set
        {
            FunnelPart lidDefinition = null;
            if (funnelParts.TryGetValue(FunnelElements.kLid, out lidDefinition))
            {
                lidDefinition.sidePaddingDegrees = value;
            }
        }
    }

    public float LidAlpha
    {
        get
        {
            FunnelPart lidDefinition = null;
            if (funnelParts.TryGetValue(FunnelElements.kLid, out lidDefinition))
            {
                return lidDefinition.alpha;
            }
            return 0f;
        }
        set
        {
            FunnelPart lidDefinition = null;
            if (funnelParts.TryGetValue(FunnelElements.kLid, out lidDefinition))
            {
                lidDefinition.alpha = value;
            }
        }
    }
}
