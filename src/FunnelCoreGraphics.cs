/*
 * Builds and draws a funnel core's circle graphics and the outward spoke lines from a colour wheel
 * definition. Set(true) calls Init once: it fetches the definition, pushes graphics settings to
 * the core's funnels, makes one circle collection per WheelElements value, builds the spokes and
 * marks a rebuild. Update refreshes the collections from the definition while the rebuild flag is
 * set, and LateUpdate draws them when a redraw is pending or the leading transform moved.
 * Set(false) tears everything down so the next Init starts fresh. Both per-frame paths stand aside
 * when the game forces a rebuild each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using Tools;
using static Tools.Geo;
using Vectrosity;

public class FunnelCoreGraphics : MonoBehaviour
{
	[SerializeField] private ColorWheelScriptableObject circleDef;
	[SerializeField] private FunnelCore core;

	//Geometry gen vars
	[SerializeField] List<CircleCollection> circleCollections;
	private bool redraw = false;
	private bool inited = false;
	public bool reBuild = false;

	// outgoing lines
	private VectorLine lines;

	[Range(3, 100)] [SerializeField] int segmentsPerCircle = 24;
	[Range (0.000001F, 5.0F)] [SerializeField] float lineWidthWorld = 0.1f;
	
	private bool firstDraw = true;
	[SerializeField] private bool drawStuff = true;

	public float SegmentsPerCircle { get { return segmentsPerCircle; } }
	public float LineWidthWorld { get {return lineWidthWorld;} set{ lineWidthWorld = value; } }
	public float LineWidthPixels {get {return Helper.GetWorldPointsToPixels( lineWidthWorld );}}
	public ColorWheelScriptableObject CircleDef{ get { return circleDef; } }
	public FunnelCore Core { get { return core; } }
	public List<CircleCollection> CircleObjects {get{return circleCollections;}}
	public bool ReBuild {set{ reBuild = value; }}
	public void ScheduleRebuild()
	{
		ReBuild = true;
	}
	public FunnelCorePhysics FunnelCorePhysics { get { return Core.FunnelCorePhysics; } }
	/// <summary>
	/// Adds half the line width to the core's outer radius; with 3 and 0.1 this gives 3.05.
	/// </summary>
	public float OuterRadius { get {  return Core.OuterRadius + (LineWidthWorld*0.5f);} }
	float OuterRimThickness { get { return Core.OuterRimThickness; } }

	void Start ()
	{

	}
	public void Set(bool setAs)
	{
		gameObject.SetActive(setAs);
		if(setAs) {
			Init();
		} else {
			Reset();
		}
	}
	public void Init()
	{
		// Runs once until Reset clears inited; the collections come before the lines, and reBuild
		// makes the next Update refresh them.
		if(inited) {return;}
		circleDef = PotionaryGame.GetCircleDefinition();
		Core.UpdateGraphicsData(circleDef);
		CreateCirclesCollections();
		CreateLineCollections();
		reBuild = true;
		firstDraw = true;

		inited = true;
	}
	public void RemoveCircleObjects()
	{
		for(int i=0; i<CircleObjects.Count; ++i)
		{
			for(int j=0; j<CircleObjects[i].circles.Count; ++j)
			{
				CircleObjects[i].circles[j].Clear();
			}
		}
		CircleObjects.Clear();
	}
	public void Reset()
	{
		// Destroys each group before the list is cleared, then removes the outward lines from the
		// renderer registry before destroying them.
		for(int i=0; i<Helper.ToInt(WheelElements.kCOUNT); ++i)
		{
			DestroyCircleGroup((WheelElements)i);
		}
		circleCollections.Clear();
		RemoveCircleObjects ();

		if(lines != null){VectrosityRendererInstance.DeRegisterVectrosityGameObject(new VectrosityRendererInstance.VectrosityRenderInfo(lines.name, WheelElements.kOutwardLines, null));VectorLine.Destroy(ref lines);lines=null;}
		inited = false;
		reBuild = false;
	}
	void Update ()
	{
		if(PotionaryGame.Get.ForceGFXRebuildEachFrame) {return;}
		// Collections missing since Init are created again before they are refreshed.
		if(circleDef!=null && reBuild)
		{
			CreateCirclesCollections();
			UpdateCircleCollections();
		}
	}
	void LateUpdate()
	{
		if(PotionaryGame.Get.ForceGFXRebuildEachFrame) {return;}
		if(drawStuff)
		{
			DrawCircleCollections();
		}
	}
	
	void CreateCirclesCollections()
	{
		for(int i=0; i<Helper.ToInt(WheelElements.kCOUNT); ++i)
		{
			CreateCircleCollection((WheelElements)i);
		}
	}
	void CreateLineCollections()
	{
		if(circleDef == null) {return;}
		// determine line locations.
		List<Tools.Geo.Edge> attachmentEdges = Core.GetAttachmentEdgePoints();
		// No funnel edges means no spokes, and the line object is not made.
		if(attachmentEdges == null || attachmentEdges.Count == 0) {return;}
		for(int i=0; i<attachmentEdges.Count;++i)
		{
			Tools.Geo.Edge edge = attachmentEdges[i];
			// The edges are new objects from the core, so scaling them to the spoke length leaves
			// the physics walls untouched.
			edge.p1.Normalize();
			edge.p2.Normalize();
			
			edge.p1 *= circleDef.WheelSegmentLineLength;
			edge.p2 *= circleDef.WheelSegmentLineLength;
		}

		int seperate = circleDef.WheelSegmentLineCount;

		// A count of zero draws no spokes, and the line object is not made.
		if(seperate == 0)			{return;}
		List<Vector3> allLines = new List<Vector3>();
		// The line is made and registered on layer 18 only once, then reused on later calls.
		if(lines == null)
		{
			lines = new VectorLine (string.Format ("Outward Lines. Core {0}", Core.Index.ToString()), allLines, 1.0F);
			lines.maxWeldDistance = 0.01f;
			lines.SetCanvas( VectrosityRendererInstance.Get.canv, true );
			lines.layer = 18;

			VectrosityRendererInstance.RegisterVectrosityGameObject(new VectrosityRendererInstance.VectrosityRenderInfo(lines.name, WheelElements.kOutwardLines, Core.FunnelCorePhysics.MainPhysicsNode.transform));
		}
		List<float> lineWidths = new List<float>();
		for(int i=0; i<attachmentEdges.Count;++i)
		{
			Tools.Geo.Edge edge = attachmentEdges [i];
			Tools.Geo.Edge nextEdge = null;
			
			// The last edge pairs with the first, so the gap between the last and first funnels is
			// filled too.
			if (i + 1 < attachmentEdges.Count) {
					nextEdge = attachmentEdges[i + 1];
			} else {
				nextEdge = attachmentEdges[0];
			}

			Vector2 start = edge.p1;
			Vector2 end = nextEdge.p2;

			// When the cross product is negative the sweep becomes 360 minus the angle, so it
			// always runs counter-clockwise from start to end.
			float angle = Vector2.Angle(start, end);
			float cross = Helper.Cross2D(start, end);
			
			if (cross < 0) {
				angle = 360.0f - angle;
			}
			float valueToIterate = angle*Mathf.Deg2Rad;

			// The count is held to 0–256 and spread per half turn. For a 90° gap and a count of 8,
			// rounded is 4, the step is 22.5°, and the loop places spokes at 22.5°, 45° and 67.5°,
			// leaving out both ends.
			int numSegmentsClamped = Mathf.Clamp (seperate, 0, 64*4);
			float roundedMathThingie = Mathf.RoundToInt((valueToIterate / Mathf.PI) * numSegmentsClamped);
			float deltaSegment = valueToIterate / roundedMathThingie;
			
			int bound = Mathf.FloorToInt(valueToIterate / deltaSegment);
			for(int j=1;j<bound;++j)
			{
				float deltaAngle = j*deltaSegment * Mathf.Rad2Deg;
				Vector2 point = Quaternion.AngleAxis(deltaAngle, Vector3.forward)* start;

				{
					// Each spoke goes out from the centre and back, with the centre width for the
					// segment leaving the centre and the rim width for the segment returning to
					// it.
					allLines.Add(Vector3.zero);
					lineWidths.Add(circleDef.WheelSegmentLineWidthCentrePixels);
					allLines.Add(point);
					lineWidths.Add(circleDef.WheelSegmentLineWidthRimPixels);
				}

			}
		}
		// The closing centre point makes the widths one fewer than the points, one for each
		// segment.
		allLines.Add(Vector3.zero);
		
		
		lines.lineType = LineType.Continuous;
		lines.points3 = allLines;
		lines.SetWidths(lineWidths);
		lines.joins = Joins.Weld;
		lines.drawTransform = Core.FunnelCorePhysics.MainPhysicsNode.transform;
	}

	void CreateCircleCollection(WheelElements circleType)
	{
		// A short list gets the collection inserted at the type's index, and a null slot gets a
		// new one; an existing collection is left alone.
		if(circleCollections.Count > Helper.ToInt(circleType))
		{
			if(circleCollections[Helper.ToInt(circleType)] == null)
			{
				circleCollections[Helper.ToInt(circleType)] = CreateNewCircleObjects(circleType);
			}
		}
		else
		{
			circleCollections.Insert(Helper.ToInt(circleType), CreateNewCircleObjects(circleType));
		}
	}

	void UpdateCircleCollection(WheelElements circleType)
	{
		if( circleCollections.Count > Helper.ToInt( circleType ) && circleCollections [Helper.ToInt( circleType )] != null)
		{
			circleCollections [Helper.ToInt (circleType)] = UpdateCircleObjects (circleCollections [Helper.ToInt (circleType)], circleType);
		}
	}
	void RebuildCircles()
	{
		for (int i=0; i < circleCollections.Count; i++) {
			CircleCollection circleCollection = circleCollections[i];
			if(circleCollection!=null)
			{
				for(int j=0;j<circleCollection.circles.Count; ++j)
				{
					RebuildCircle( circleCollection.circles[j] );
				}
			}
		}
	}
	void DrawCircleCollections()
	{
		// Draws only when a rebuild has just happened or the leading transform moved.
		if(!redraw && !Core.FunnelCorePhysics.LeadingTransform.hasChanged) {return;}
		for(int i=0; i < circleCollections.Count; i++)
		{
			CircleCollection circleCollection = circleCollections[i];
			if(circleCollection!=null)
			{
				for(int j=0;j<circleCollection.circles.Count; ++j)
				{
					circleCollection.circles[j].Draw();
					circleCollection.circles[j].Redraw = false;
				}
			}
		}

		
		redraw = false;
		firstDraw = false;
	}

	void DestroyCircleObject(CircleCollection collection)
	{
		if(collection == null) {return;}
		for(int i=0; i<collection.circles.Count; ++i)
		{
			collection.circles[i].Clear();
		}
		collection.circles.Clear();
	}
	void DestroyCircleGroup(WheelElements circleType)
	{
		if(circleCollections.Count > Helper.ToInt( circleType ) && circleCollections[Helper.ToInt( circleType )] != null)
		{
			DestroyCircleObject( circleCollections[Helper.ToInt( circleType )] );
			circleCollections[Helper.ToInt( circleType )] = null;
		}
	}
	public void UpdateCircleCollections()
	{
		// Does nothing unless a rebuild is pending, then asks for one draw and clears the flag.
		if(!reBuild) {return;}
		for(int i=0; i<Helper.ToInt(WheelElements.kCOUNT); ++i)
		{
			UpdateCircleCollection((WheelElements)i);
		}
		redraw = true;
		reBuild = false;
	}

	void RebuildCircle(Circle circle)
	{
		if(circle == null) {return;}
		// Inner, inner filler and outer rim circles are cut out at the funnel edges, which may be
		// null; a centre circle is solid, and other types are left unchanged.
		if(circle.CircleType == WheelElements.kInnerCircle)
		{
			List<Tools.Geo.Edge> attachmentEdges = Core.GetAttachmentEdgePoints();
			circle.AddCutOutInformation(attachmentEdges);
		}
		else if(circle.CircleType == WheelElements.kInnerFillerCircle)
		{
			List<Tools.Geo.Edge> attachmentEdges = Core.GetAttachmentEdgePoints();
			circle.AddCutOutInformation(attachmentEdges);
		}
		else if(circle.CircleType == WheelElements.kOuterRim)
		{
			List<Tools.Geo.Edge> attachmentEdges = Core.GetAttachmentEdgePoints();
			circle.AddCutOutInformation(attachmentEdges);
		}
		else if(circle.CircleType == WheelElements.kCentreCircle)
		{
			circle.BuildSolidCircle();
		}
	}
	public Circle CreateCircle(CircleData definition)
	{
		Circle circle = new Circle();
		// The copy's name is prefixed with the core index, so "Rim" on core 2 becomes "Core 2
		// Rim".
		CircleData thisColumn = new CircleData(definition);
		thisColumn.name = string.Format("Core {0} {1}", Core.Index.ToString(), thisColumn.name.ToString());
		circle.Init(thisColumn);
		RebuildCircle(circle);
		return circle;
	}
	CircleCollection UpdateCircleObjects (CircleCollection circleCollection, WheelElements circleType)
	{
		CircleDataCollection circleDefinitions = null;
		if(circleCollection == null) {return null;}

		if(circleDef.circleDefinitions.TryGetValue(circleType, out circleDefinitions) && circleDefinitions != null)
		{
			// Adds circles for definitions beyond the current count, then refreshes circles
			// against definitions by index; circles beyond the definition count are not refreshed.
			int oldNum = circleDefinitions.definitions.Count - circleCollection.circles.Count;
			for(int i=0; i<oldNum; ++i)
			{
				circleCollection.circles.Add( CreateCircle (circleDefinitions.definitions[circleCollection.circles.Count]) );
			}
				
			for(int i=0; i<circleDefinitions.definitions.Count; ++i) 
			{
				circleCollection.circles [i].Refresh (circleDefinitions.definitions [i]);
			}
		}
		return circleCollection;
	}
	CircleCollection CreateNewCircleObjects(WheelElements circleType)
	{
		// Returns null until a definition is loaded, which leaves the slot for a later call to
		// fill.
		if(circleDef == null) {return null;}
		CircleCollection circleCollection = new CircleCollection();
		CircleDataCollection circleDefinitions = null;
		if(circleDef.circleDefinitions.TryGetValue(circleType, out circleDefinitions) && circleDefinitions != null)
		{
			for(int i=0; i<circleDefinitions.definitions.Count; ++i)
			{
				// Each definition is given the main physics node as its parent before its circle
				// is made.
				circleDefinitions.definitions[i].parent = FunnelCorePhysics.MainPhysicsNode.transform;
				circleCollection.circles.Add(CreateCircle(circleDefinitions.definitions[i]));
			}
		}
		return circleCollection;
	}
}
