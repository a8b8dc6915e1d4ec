/*
 * Builds, recolours and draws a ring made of Vectrosity lines. The ring is either one closed line
 * (BuildSolidCircle) or arcs that run between cut-out edges (BuildSegmentedCircle). Init stores a
 * private copy of the CircleData settings, and most properties read or write that copy, so Init
 * must run before anything that touches them. Built lines are collected in circleLines and
 * registered with VectrosityRendererInstance under CircleType. Draw redraws them, and Clear
 * deregisters and destroys them. Colour is either one solid colour or an HSV hue gradient, and
 * each path stores alpha as a byte computed from Alpha.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vectrosity;
using Tools;
using static Tools.Geo;

[System.Serializable]
public class Circle : IVectrosityRenderable
{
    /// <summary>
    /// Set true by Init and back to false by Clear.
    /// </summary>
    private bool inited;
    /// <summary>
    /// Lines built for this ring. It stays null until the first build, and Clear empties it but
    /// keeps the list object.
    /// </summary>
    private List<VectorLine> circleLines = null;
    /// <summary>
    /// Cut-out edges handed in by AddCutOutInformation. BuildSegmentedCircle writes the rescaled
    /// endpoints back onto these Edge objects.
    /// </summary>
    private List<Edge> edges = null;
    /// <summary>
    /// Private settings copy created by Init. The properties that read it fail while it is still
    /// null.
    /// </summary>
    private CircleData myCircleData = null;
    private bool redraw;

    public Texture2D[] caps;

    #region Properties
    public bool Redraw
    {
        get
        {
            return redraw;
        }
        set
        {
            redraw = value;
        }
    }
    public string CircleDefinitionName
    {
        get
        {
            return circleDefinitionName;
        }
        set
        {
            circleDefinitionName = value;
        }
    }
    /// <summary>
    /// Depth used as the z of every point in a segmented build. BuildSolidCircle always uses z 0.
    /// </summary>
    public float Z
    {
        get
        {
            return myCircleData.ZDrawPos;
        }
        set
        {
            myCircleData.ZDrawPos = value;
        }
    }
    public WheelElements CircleType
    {
        get
        {
            return myCircleData.circleType;
        }
    }
    /// <summary>
    /// The getter adds half the line width but the setter stores the raw value. With radius 2 and
    /// width 0.2 the getter gives 2.1, so assigning Radius = Radius grows the stored radius by 0.1.
    /// </summary>
    public float Radius
    {
        get
        {
            return myCircleData.radius + LineWidthWorld * 0.5f;
        }
        set
        {
            myCircleData.radius = value;
        }
    }

    /// <summary>
    /// Half the segment count: 64 segments give 32, which BuildSegmentedCircle turns into a point
    /// count for each arc.
    /// </summary>
    public float MaxPointsPerRadian
    {
        get
        {
            return SegmentsPerCircle / 2f;
        }
    }
    public int SegmentsPerCircle
    {
        get
        {
            return myCircleData.segments;
        }
        set
        {
            myCircleData.segments = value;
        }
    }
    public float LineWidthPixels
    {
        get
        {
            return Helper.GetWorldPointsToPixels(myCircleData.lineWidthWorld);
        }
    }
    public float LineWidthWorld
    {
        get
        {
            return myCircleData.lineWidthWorld;
        }
        // Only updates the pixel width of lines already built; point positions are left as they
        // are.
        set
        {
            myCircleData.lineWidthWorld = value;
            if (circleLines == null)
                return;
            for (int i = 0; i < circleLines.Count; i++)
            {
                circleLines[i].lineWidth = LineWidthPixels;
            }
        }
    }

    public float Alpha
    {
        get
        {
            return myCircleData.alpha;
        }
        // Existing lines are recoloured even when there is no settings copy, through ApplyAlpha.
        set
        {
            if (myCircleData != null)
            {
                myCircleData.alpha = value;
            }
            ApplyAlpha();
        }
    }
    public bool UseSolidColour
    {
        get
        {
            return myCircleData.useSolidColour;
        }
    }
    public Color SolidColour
    {
        get
        {
            return myCircleData.solidColour;
        }
    }
    public float HsvSaturation
    {
        get
        {
            return myCircleData.hsvSaturation;
        }
    }
    public float HsvValue
    {
        get
        {
            return myCircleData.hsvValue;
        }
    }
    #endregion

    private Vector2 hueRedVector = Vector3.up;
    private float hueRotationSpeed = 50.0f;
    private string circleDefinitionName = string.Empty;
    private bool solidCircle = true;
    #region IVectrosityRenderable implementation
    /// <summary>
    /// The renderer orders drawing by the integer value of CircleType.
    /// </summary>
    public int GetRenderIndex()
    {
        return Helper.ToInt(CircleType);
    }

    public void Draw()
    {
        if (circleLines != null)
        {
            for (int i = 0; i < circleLines.Count; i++)
            {
                VectorLine line = circleLines[i];
                if (line != null)
                    line.Draw();
            }
        }
    }
    #endregion

    #region Circle Segmentation methods
    /// <summary>
    /// Builds the arcs immediately. New lines are appended to circleLines, so earlier lines stay
    /// unless Clear ran first.
    /// </summary>
    public void AddCutOutInformation(List<Edge> edges)
    {
        this.edges = edges;
        BuildSegmentedCircle();

    }

    /// <summary>
    /// Only copies data when it is a different instance, then pulls per-line settings through
    /// Refresh. No lines are built here.
    /// </summary>
    public void Init(CircleData data)
    {
        if (data == null)
        {
            return;
        }
        if (data != myCircleData)
        {
            myCircleData = new CircleData(data);
        }
        Refresh(data);
        solidCircle = true;
        inited = true;
    }

    /// <summary>
    /// The name is always taken from data. Every other setting is only copied while lines exist,
    /// once for each non-null line.
    /// </summary>
    public void Refresh(CircleData data)
    {
        if (data == null)
        {
            return;
        }

        circleDefinitionName = data.name;
        if (circleLines == null)
        {
            return;
        }

        for (int i = 0; i < circleLines.Count; i++)
        {
            VectorLine line = circleLines[i];
            if (line == null)
            {
                continue;
            }
            line.drawTransform = data.parent;
            myCircleData.parent = data.parent;
            myCircleData.lineWidthWorld = data.lineWidthWorld;
            line.lineWidth = data.LineWidthPixels;
            line.smoothColor = data.smoothColour;
            myCircleData.smoothColour = line.smoothColor;
            myCircleData.alpha = data.alpha;
            // Alpha was already set from data.alpha just above, so the new solid colour carries
            // the incoming alpha. Lines without points keep their old colour.
            if (data.useSolidColour && data != null && line != null)
            {
                if (line.points3.Count > 0)
                {
                    Color newCol = data.solidColour;
                    newCol.a = Alpha;
                    myCircleData.solidColour = newCol;
                    Color32 c = HelperMethods.ToColor32(newCol);
                    line.SetColor(c);

                }
            }
        }
    }

    /// <summary>
    /// Each existing point keeps its direction in the plane and its depth, and is rescaled to Radius,
    /// which includes half the line width. No points are added or removed.
    /// </summary>
    public void RefreshRadius(float radius)
    {
        if (circleLines == null)
        {
            return;
        }

        // Points are scaled by Radius, not by the raw radius, so half the line width is added. For
        // example, point (3,4,z) with Radius 2.1 becomes (1.26,1.68,z).
        myCircleData.radius = radius;
        for (int i = 0; i < circleLines.Count; i++)
        {
            VectorLine circlePart = circleLines[i];
            if (circlePart == null)
            {
                continue;
            }
            List<Vector3> points = circlePart.points3;
            for (int j = 0; j < points.Count; j++)
            {
                Vector2 planar = HelperMethods.V3ToV2(points[j]).normalized * Radius;
                points[j] = new Vector3(planar.x, planar.y, points[j].z);
            }
        }

    }

    /// <summary>
    /// Returns null when no lines exist. Parent, name, smoothing and joins come from the first
    /// line, and the depth comes from that line's first point.
    /// </summary>
    public CircleData GetCircleData()
    {
        CircleData newData = new CircleData();
        if (circleLines == null || circleLines.Count == 0)
        {
            return null;
        }

        VectorLine vectorLine = Helper.GetFirstMember<VectorLine>(circleLines);

        newData.parent = vectorLine.drawTransform;
        newData.name = vectorLine.name;
        newData.smoothColour = vectorLine.smoothColor;
        newData.joinsType = vectorLine.joins;
        newData.lineWidthWorld = LineWidthWorld;
        newData.circleType = CircleType;
        newData.radius = myCircleData.radius;
        newData.segments = SegmentsPerCircle;
        newData.useSolidColour = UseSolidColour;
        newData.solidColour = SolidColour;
        if (vectorLine.points3 != null && vectorLine.points3.Count > 0)
        {
            newData.ZDrawPos = vectorLine.points3[0].z;
        }
        if (newData.useSolidColour)
        {
            // Taken from the line instead of the stored setting, so the result includes the alpha
            // last applied to the line.
            newData.solidColour = vectorLine.color;
        }
        else
        {
            newData.hsvSaturation = this.HsvSaturation;
            newData.hsvValue = this.HsvValue;

        }
        newData.alpha = Alpha;
        return newData;
    }

    public void Clear()
    {
        if (circleLines != null)
        {
            for (int i = 0; i < circleLines.Count; i++)
            {
                VectorLine line = circleLines[i];
                if (line != null)
                {
                    // Deregistration matches the line name and CircleType used when the line was
                    // registered.
                    VectrosityRendererInstance.DeRegisterVectrosityGameObject(new VectrosityRendererInstance.VectrosityRenderInfo(line.name, CircleType, null));
                    VectorLine.Destroy(ref line);
                    // Writes back the reference that VectorLine.Destroy cleared, before the list
                    // is emptied.
                    circleLines[i] = line;
                }

            }
            circleLines.Clear();
        }
        inited = false;
    }

    /// <summary>
    /// Expects lines to exist. The alpha of col is replaced by the floor of Alpha times
    /// HelperMethods.ColToCol32.
    /// </summary>
    public void SetSolidColour(Color32 col)
    {

        for (int i = 0; i < circleLines.Count; i++)
            {
                VectorLine line = circleLines[i];
                if (line != null)
                {
                    col.a = (byte)Mathf.FloorToInt(Alpha * HelperMethods.ColToCol32);
                    line.color = col;
                    line.SetColor(col);
                }
            }

    }

    /// <summary>
    /// Changes the caller's list in place, replacing each alpha with the one taken from Alpha.
    /// lineIndex must be a valid index into circleLines.
    /// </summary>
    public void SetColours(List<Color32> colours, int lineIndex)
    {
        VectorLine line = circleLines[lineIndex];
        if (line != null)
        {
            for (int i = 0; i < colours.Count; i++)
            {
                Color32  col = colours[i];
                col.a = (byte)Mathf.FloorToInt(Alpha * HelperMethods.ColToCol32);
                colours[i] = col;
            }
            line.SetColors(colours);
        }
    }


    public void SetWidths(List<float> widths, int lineIndex)
    {
        VectorLine line = circleLines[lineIndex];
        if (line != null)
        {
            line.SetWidths(widths);
        }

    }
    #endregion

    #region Just a simple circle
    public void BuildSolidCircle()
    {
        int numpoints = 0;
        // 4 segments give a step of PI/2, so the loop adds angles 0, PI/2, PI and 3PI/2, and the
        // closing point brings the total to 5 points.
        float incAngle = Mathf.PI * 2 / SegmentsPerCircle;
        if (Mathf.Approximately(incAngle, 0))
            return;

        PointGroup full = new PointGroup();
        List<Color32> colours = null;
        if (!UseSolidColour)
        {
            colours = new List<Color32>();
        }

        full.col = SolidColour;
        full.col.a = Alpha;

        Vector3 firstPoint = Vector3.zero;
        LineType circleType = LineType.Continuous;

        bool first = true;
        circleLines = HelperMethods.InstantiateListIfNeeded<VectorLine>(circleLines);

        for (float angle = 0; angle < Mathf.PI * 2; angle += incAngle)
        {
            float xPos = Radius * Mathf.Cos(angle);
            float yPos = Radius * Mathf.Sin(angle);

            Vector3 point = new Vector3(xPos, yPos, 0);

            if (first)
            {
                firstPoint = point;
                full.points.Add(firstPoint);
                first = false;
            }
            else
                full.points.Add(point);

            if (colours != null)
            {
                Color col = Color.white;
                // The hue is the point's angle in degrees, so the colour goes once round the hue
                // wheel with the ring.
                HelperMethods.HSVtoRGB(out col.r, out col.g, out col.b, angle * Mathf.Rad2Deg, HsvSaturation, HsvValue);

                if (circleType == LineType.Discrete)
                {
                    //we have to have one color per point
                    if (full.points.Count % 2 == 0)
                    {
                        colours.Add(HelperMethods.ToColor32(col));
                    }
                }
                else if (circleType == LineType.Continuous)
                {
                    // One colour per loop point. In the 4-segment example that gives 4 colours for
                    // the 4 segments of the 5-point closed line.
                    colours.Add(HelperMethods.ToColor32(col));
                }
            }
            numpoints++;
        }

        //make sure we close!
        full.points.Add(firstPoint);

        string name = myCircleData.name;
        name = string.Format("{0} Circle", name);
        // Named "<name> Circle". Clear later uses this name to deregister the line.
        VectorLine segment = new VectorLine(name, full.points, myCircleData.LineWidthPixels, circleType, myCircleData.joinsType);
        segment.maxWeldDistance = 1;
        segment.SetCanvas(VectrosityRendererInstance.Get.canv);
        segment.layer = 18;
        
        if (colours != null)
        {
            segment.SetColors(colours);
        }
        else
        {
            // The alpha byte is computed from Alpha as it is in the gradient path, so both paths
            // store the same value.
            Color32 col = HelperMethods.ToColor32(SolidColour);
            col.a = (byte)Mathf.FloorToInt(Alpha * HelperMethods.ColToCol32);
            segment.color = col;
            segment.SetColor(col);
        }

        segment.material = VectrosityRendererInstance.Get.lineMaterial;

        circleLines.Add(segment);
        // Registered under the parent from the settings copy, so the renderer can find the line by
        // name and type.
        VectrosityRendererInstance.RegisterVectrosityGameObject(new VectrosityRendererInstance.VectrosityRenderInfo(segment.name, CircleType, myCircleData.parent));

        solidCircle = true;
    }
	
	/// <summary>
	/// For each edge, draws an arc from that edge's p1 to the next edge's p2, wrapping from the
	/// last edge back to the first. Does nothing without settings or edges.
	/// </summary>
	public void BuildSegmentedCircle()
    {
        if (myCircleData == null)
        {
            return;
        }
        if (edges == null || edges.Count == 0)
        {
            return;
        }

        // Make sure all our edges are normalized and at a fixed magnitude (circle radius)
        for (int i = 0; i < edges.Count; i++)
        {
            Edge e = edges[i];
            e.p1.Normalize();
            e.p2.Normalize();

            // After normalising, both endpoints sit on the drawn radius, so the arc points below
            // match them.
            e.p1 *= Radius;
            e.p2 *= Radius;
        }

        // rotate our 'hue red vector'
        hueRedVector = Quaternion.AngleAxis(Time.deltaTime * hueRotationSpeed, Vector3.forward) * hueRedVector;
        

        // go around the list and build our segments
        for (int index = 0; index < edges.Count; index++)
        {
            Edge e = edges[index];
            Edge nextEdge = null;
            if (index + 1 < edges.Count)
            {
                nextEdge = edges[index + 1];
            }
            else
            {
                nextEdge = edges[0];
            }
            Vector2 p1 = e.p1;
            Vector2 p2 = nextEdge.p2;

            // Arcs whose ends are closer than 0.15 are not drawn.
            if ((p1 - p2).magnitude < 0.15f)
            {
                // skip tiny segments as they don't end up rendering well, 
                // and end up looking bad on lines touching
                continue;
            }

            PointGroup out1 = new PointGroup();



            List<float> widths = new List<float>();

            List<Color32> colours = null;
            colours = HelperMethods.InstantiateListIfNeeded<Color32>(colours);


            out1.points.Add(new Vector3(e.p1.x, e.p1.y, Z));
            widths.Add(LineWidthPixels);
            float angle = Vector2.Angle(p1, p2);

			
			float cross = Helper.Cross2D(p1, p2);
			// Vector2.Angle is unsigned, at most 180. When Cross2D is negative the sweep becomes
			// 360 minus that, so p1 (1,0) to p2 (0,-1) becomes 270 instead of 90.
			if(cross < 0)
			{
				angle = 360 - angle;
			}

            float angleRads = angle * Mathf.Deg2Rad;
            // A 90 degree sweep with 64 segments gives round(0.5 * 32) = 16 steps of PI/32 each.
            int numSegs = Mathf.RoundToInt(angleRads / Mathf.PI * MaxPointsPerRadian);

            float increments = angleRads / numSegs;

            // calculate our first colour
            float startHueAngle = Vector2.Angle(e.p2, hueRedVector);
            // The signed angle from hueRedVector to the arc's start is the hue of the first point.
            // Each later point subtracts the degrees it has turned.
            float endHueAngle = Vector2.Angle(e.p1, hueRedVector);

			// make sure we only go clock-wise round
			float sDet = Helper.Cross2D(e.p2, hueRedVector);
			if(sDet < 0)
			{
				startHueAngle *= -1;
			}
			// make sure we only go clock-wise round
			sDet = Helper.Cross2D(e.p1, hueRedVector);
			if(sDet < 0)
			{
				endHueAngle *= -1;
			}
            // One colour and one width per point so far. The branch below trims them so each
            // segment of the line gets one.
            colours.Add(HelperMethods.ToColor32(GetColour(endHueAngle)));

            // Rotates p1 about the z axis by the accumulated angle. Accumulated float error may
            // leave the last planned step out.
            for (float segmentRads = increments; segmentRads <= angleRads; segmentRads += increments)
            {
                float segmentDegs = segmentRads * Mathf.Rad2Deg;
                Vector2 newV2 = Quaternion.AngleAxis(segmentDegs, Vector3.forward) * p1;
                out1.points.Add(new Vector3(newV2.x, newV2.y, Z));
                widths.Add(LineWidthPixels);
                //calculate next colour, [find left over hue red with this segment
                colours.Add(HelperMethods.ToColor32(GetColour(endHueAngle - segmentDegs)));
            }

            // When the arc end is 0.05 or farther from the last point, it is appended. Otherwise
            // the last width and colour are dropped instead. Either way there is one width and one
            // colour per segment.
            float distance = (nextEdge.p2 - HelperMethods.V3ToV2(Helper.GetLastMember<Vector3>(out1.points))).magnitude;
            if (distance >= 0.05f)
            {
                out1.points.Add(new Vector3(nextEdge.p2.x, nextEdge.p2.y, Z));
            }
            else
            {
                // if the distance to the last point is extremely small we don't add
                // the last point as it ends up rendering really weirdly
                Helper.RemoveLastMember<float>(widths);
                Helper.RemoveLastMember<Color32>(colours);
                
            }


            string name = myCircleData.name;
            name = string.Format("{0} Circle Segment {1}", name, index);
            // The first width sets the base pixel width. SetWidths below then sets it per segment.
            VectorLine part = new VectorLine(name, out1.points, Helper.GetFirstMember<float>(widths), LineType.Continuous, myCircleData.joinsType);
            part.maxWeldDistance = 0.01f; // don't want to ever leave tiny edges weldsed up
            part.capLength = 0;
            part.layer = 18;
            part.SetCanvas(VectrosityRendererInstance.Get.canv);
            // Gradient colours get their alpha as a byte per colour, while the solid colour uses a
            // float alpha on Color.
            if (UseSolidColour == false)
            {
                // set alpha
                for (int i = 0; i < colours.Count; i++)
                {
                    Color32 col = colours[i];
                    col.a = (byte)Mathf.FloorToInt(Alpha * HelperMethods.ColToCol32);
                    colours[i] = col;
                }
                part.SetColors(colours);
            }
            else
            {
                Color col = SolidColour;
                col.a = Alpha;
                part.color = col;
                part.SetColor(col);
            }
            part.SetWidths(widths);

            circleLines = HelperMethods.InstantiateListIfNeeded<VectorLine>(circleLines);
            circleLines.Add(part);
            VectrosityRendererInstance.RegisterVectrosityGameObject(new VectrosityRendererInstance.VectrosityRenderInfo(part.name, CircleType, myCircleData.parent));
            part.material = VectrosityRendererInstance.Get.lineMaterial;
        }
        solidCircle = false;
    }

    /// <summary>
    /// Wraps the hue into 0 to 360: -30 gives 330 and 370 gives 10, while exactly 360 is kept.
    /// </summary>
    private Color GetColour(float degrees)
    {
        while (degrees < 0)
        {
            degrees = 360.0f + degrees;
        }
        // 0 -> 360 range
        while (degrees > 360)
        {
            degrees -= 360;
        }
        Color col = Color.white;
        HelperMethods.HSVtoRGB(out col.r, out col.g, out col.b, degrees, HsvSaturation, HsvValue);
        return col;
    }
    #endregion

    #region Helper methods

    /// <summary>
    /// Reapplies Alpha to lines already built without changing their RGB.
    /// </summary>
    private void ApplyAlpha()
    {
        if (circleLines == null)
        {
            return;
        }
        for (int j = 0; j < circleLines.Count; j++)
        {
            VectorLine line = circleLines[j];
            // A continuous line with n points has n-1 segments, and that is how many colours are
            // rebuilt.
            int  pointsOnLineCount = line.points3.Count - 1;
            // alpha is not set explicitly within the list of colours, set it directly
            if (UseSolidColour)
            {
                Color32 c = line.color;
                c.a = (byte)Mathf.FloorToInt(Alpha * HelperMethods.ColToCol32);
                line.SetColor(c);
                line.color = c;
            }
            else
            {
                // alpha is explicitly within each of the colours list, so we need to edit the list
                List<Color32> newColours = new List<Color32>(pointsOnLineCount);
                for (int k = 0; k < pointsOnLineCount; k++)
                {
                    // Stops early when the line holds fewer colours than segments, so SetColors
                    // may get a shorter list.
                    if (line.lineColors.Length <= k)
                    {
                        break;
                    }
                    newColours.Add(new Color32(line.lineColors[k].r, line.lineColors[k].g, line.lineColors[k].b,
                        (byte)Mathf.FloorToInt(Alpha * HelperMethods.ColToCol32)));
                }
                line.SetColors(newColours);
            }
        }
    }
    #endregion

    ~Circle()
    {
        ;
    }
}
