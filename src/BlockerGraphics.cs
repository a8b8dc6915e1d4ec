/*
 * Draws a blocker with Vectrosity, using the corner points and width held by its BlockerPhysics.
 * When not symmetrical it builds a Circle whose radius is the core's outer radius minus the width,
 * and whose cut-out edge runs between the first two corners pulled inward. When symmetrical it
 * builds a two-point VectorLine across the midpoints of the corner pairs and registers it with
 * VectrosityRendererInstance. Each shape is built only while its field is null, and only after the
 * physics side is active and has a wall. LateUpdate draws whatever exists, and ClearGeometry tears
 * both down so the next BuildGeometry can recreate them.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class BlockerGraphics : AttachmentGraphics
{
    /// <summary>
    /// Chooses the branch in BuildBlocker. It is read only there, so setting it after a shape
    /// exists has no effect until ClearGeometry nulls that shape.
    /// </summary>
    private bool isSymmetrical = false;


    /// <summary>
    /// Null means the shape is not built; BuildBlocker creates at most one of these two per call,
    /// depending on isSymmetrical.
    /// </summary>
    protected Circle   circlePart   = null;
    protected VectorLine line        = null;
    /// <summary>
    /// Copied into the circle's data only when the circle is first created, so a later change needs
    /// ClearGeometry and a rebuild to show.
    /// </summary>
    [SerializeField]
    [Range(1, 256)]
    private int blockerSegmentCount = 24;


    public BlockerGraphics() : base()
    {
    }


    public void SetAsSymmetrical(bool setAs)
    {
        isSymmetrical = setAs;
    }


    #region Properties
    public int BlockerSegmentCount
    {
        get{return blockerSegmentCount;}
        set{blockerSegmentCount = value;}
    }


    /// <summary>
    /// The line's colour list is rebuilt from Blocker.ColourType on every set, so the line picks up
    /// the current colour type as well as the new alpha.
    /// </summary>
    public override float Alpha
    {
        set
        {
            if(circlePart != null)
            {
                circlePart.Alpha = value;
            }
            if(line != null)
            {
                List<Color32> vectorLineColours = new List<Color32>();
                Color         rendererColour    = PotionaryGame.GetColourForType(Blocker.ColourType);
                rendererColour.a = value;
                Color32       lineColour        = HelperMethods.ToColor32(rendererColour);
                vectorLineColours.Add(lineColour);
                line.SetColors(vectorLineColours);
            }
        }
    }


    public Blocker Blocker
    {get{return Attachable as Blocker;}}


    /// <summary>
    /// Guard for BuildBlocker: geometry is built only once the physics component exists, is active
    /// and enabled, and has its Wall.
    /// </summary>
    bool Assert
    {
        get
        {
            return Blocker.BlockerPhysics != null && Blocker.BlockerPhysics.isActiveAndEnabled && Blocker.BlockerPhysics.Wall != null;
        }
    }


    /// <summary>
    /// Returns 0 when there is no blocker or physics, so the circle radius and inward offsets fall
    /// back to the unshrunk values.
    /// </summary>
    public float WidthWorld
    {
        get
        {
            if(Blocker != null && Blocker.BlockerPhysics != null)
            {
                return Blocker.BlockerPhysics.BlockerWidth;
            }
            return 0f;
        }
    }
    public float WidthPixels
    {
        get
        {
            return Helper.GetWorldPointsToPixels(WidthWorld);
        }
    }


    public void SetCaps(bool setTo)
    {
    }


    private bool CapsOn
    {
        get{return Blocker.CapsOn;}
    }
    #endregion


    protected override void BuildGeometry()
    {
        BuildBlocker();
    }


    private void BuildBlocker()
    {
        if(!Assert)
        {
            return;
        }

        Vector2[] cornerPoints = Blocker.BlockerPhysics.CornerPoints;
        // The non-symmetrical branch reads only corners 0 and 1.
        if(cornerPoints.Length < 2)
        {
            return;
        }

        if(!isSymmetrical)
        {
            if(circlePart == null)
            {
                circlePart           = new Circle();
                CircleData circleData = new CircleData();
                circleData.Init();
                circleData.lineWidthWorld = WidthWorld;
                // Example: outer radius 2 and width 0.2 give radius 1.8, so the circle sits inside
                // the core rim.
                circleData.radius         = Blocker.Core.OuterRadius - WidthWorld;
                circleData.circleType     = WheelElements.kBlocker;
                circleData.name           = string.Format("Core {0} {1} {2} ",Blocker.Core.Index,circleData.circleType.ToString(),Blocker.Index.ToString());
                circleData.parent         = Blocker.BlockerPhysics.transform;
                // The chained assignment seeds solidColour; the copy then gets the blocker's alpha
                // and is stored again two lines below.
                Color circleColour        = circleData.solidColour = PotionaryGame.GetColourForType(Blocker.ColourType);
                circleColour.a            = Blocker.Alpha;
                circleData.solidColour    = circleColour;
                circleData.useSolidColour = true;
                circleData.smoothColour   = true;
                circleData.segments       = blockerSegmentCount;

                circleData.capsOn         = CapsOn;

                List<Tools.Geo.Edge>edges = new List<Tools.Geo.Edge>();

                // Moves each corner toward the origin along its own direction by WidthWorld.
                // Example: corner (2,0) with width 0.2 becomes (1.8,0), matching the circle
                // radius.
                Vector2 cpCorner0 = cornerPoints[0].normalized * (cornerPoints[0].magnitude-WidthWorld);
                Vector2 cpCorner1 = cornerPoints[1].normalized * (cornerPoints[1].magnitude-WidthWorld);
                edges.Add(new Tools.Geo.Edge(cpCorner1, cpCorner0, 0f));

                // Init, then the cut-out edge, then Refresh, then Alpha: the cut-out is supplied
                // before the refresh that uses the data.
                circlePart.Init(circleData);
                circlePart.AddCutOutInformation(edges);
                circlePart.Refresh(circleData);
                circlePart.Alpha = Blocker.Alpha;
            }
        }
        else
        {
            if(line == null)
            {
                List<Vector3> points      = new List<Vector3>();
                WheelElements circleType  = WheelElements.kBlocker;
                // Midpoint of corners 0 and 1. With the SetQuadColliders layout, width 0.2, scale
                // 1 and centre 0, this is (0.1,0), the next line gives (-0.1,0), and the line
                // width is the pixel size of 0.2.
                Vector2 cpCorner0         = cornerPoints[0] - (cornerPoints[0] - cornerPoints[1])*0.5f;
                Vector2 cpCorner1         = cornerPoints[3] - (cornerPoints[3] - cornerPoints[2])*0.5f;
                string  name              = string.Format("Core {0} {1} Rectangle {2}",Blocker.Core.Index,circleType,Blocker.Index);

                // The points list is still empty here and is filled after construction, so the
                // line relies on holding this same list.
                line                      = new VectorLine(name
                ,points
                , Helper.GetWorldPointsToPixels((cornerPoints[0]-cornerPoints[1]).magnitude)
                , LineType.Continuous
                , Joins.Weld
                );
                line.drawTransform = Blocker.BlockerPhysics.transform;
                line.maxWeldDistance = 0.01f;
                line.capLength       = 0.0001f;
                line.material        = VectrosityRendererInstance.Get.lineMaterial;
                line.SetCanvas(VectrosityRendererInstance.Get.canv,true);
                line.layer           = 18;

                points.Add(cpCorner0);
                points.Add(cpCorner1);

                List<Color32> vectorLineColours = new List<Color32>();
                Color         rendererColour    = PotionaryGame.GetColourForType(Blocker.ColourType);
                rendererColour.a = Blocker.Alpha;
                Color32       lineColour        = HelperMethods.ToColor32(rendererColour);
                vectorLineColours.Add(lineColour);
                line.SetColors(vectorLineColours);

                // Registered by name; ClearGeometry deregisters with the same name and kBlocker
                // but a null transform.
                VectrosityRendererInstance.RegisterVectrosityGameObject(
                    new VectrosityRendererInstance.VectrosityRenderInfo(line.name,circleType,Blocker.BlockerPhysics.transform)
                );
            }
        }
    }


    protected override void Update()
    {
        base.Update();
    }


    /// <summary>
    /// Draws after every Update of the frame has run, so the shapes use this frame's transforms.
    /// </summary>
    private void LateUpdate()
    {
        if(circlePart != null)
        {
            circlePart.Draw();
        }

        if(line != null)
        {
            line.Draw();
        }
    }


    public override void Clear()
    {
        base.Clear();
        ClearGeometry();
    }


    public void ClearGeometry()
    {
        if(circlePart != null)
        {
            circlePart.Clear();
            // Nulling the field lets the next BuildGeometry create a fresh circle.
            circlePart = null;
        }

        if(line != null)
        {
            VectrosityRendererInstance.DeRegisterVectrosityGameObject(
                    new VectrosityRendererInstance.VectrosityRenderInfo(line.name,WheelElements.kBlocker,null)
            );
            VectorLine.Destroy(ref line);
            line = null;
        }
    }


    /// <summary>
    /// Null is ignored. Otherwise the circle gets an empty edge list, where BuildBlocker hands it
    /// one edge.
    /// </summary>
    private void RebuildCircle(Circle circle)
    {
        if(circle == null)
        {
            return;
        }

        List<Tools.Geo.Edge> emptyList = new List<Tools.Geo.Edge>();
        circle.AddCutOutInformation(emptyList);
    }
}
