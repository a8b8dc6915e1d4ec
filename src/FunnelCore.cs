/*
 * Keeps one rotating funnel core and its ring of Funnel attachments in step across physics,
 * graphics, saved data and game events. Set switches the core, its physics and its graphics on or
 * off together. SetAttachmentPhysics must run before attachment physics can be built: it finds the
 * tagged pool, stores it once, then gives each funnel a pooled FunnelPhysics whose wall points
 * later feed GetAttachmentEdgePoints for the graphics. Entrance events turn every other funnel's
 * walls into triggers while a ball is inside one funnel. Hit and reset events refresh the target
 * text and each funnel's targets.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Tools;
using static Tools.Geo;
using Vectrosity;

public class FunnelCore : AttachCore
{
	[SerializeField] private TextMesh targetText;

	private FunnelCoreGraphics funnelCoreGraphics;

	[SerializeField] [Range (0.0F, 20.0F)] protected float innerCircleRadius = 1.5f;
	[Range (0.0F, 5.0F)] [SerializeField] protected float outerRimThickness = 0.25F;

	public FunnelCore()
	{
		attachmentPrefabPath = "Prefabs/Funnel";
	}

	public override float InnerRadius {
		get { return innerCircleRadius; }
		// Writing the radius also resizes the CircleCollider2D on PhysicsCore, so the collider
		// keeps matching the stored value.
		set { innerCircleRadius = value;
			PhysicsCore.GetComponent<CircleCollider2D>().radius = innerCircleRadius;
		}
	}
	public float OuterRimThickness { 
		get { return outerRimThickness; }
		set { outerRimThickness = value;}
	}
	public FunnelCorePhysics FunnelCorePhysics { get { return CorePhysics as FunnelCorePhysics; } }
	public FunnelCoreGraphics FunnelCoreGraphics { 
		get {
			// Looked up once among children, inactive ones included, then cached.
			if(funnelCoreGraphics == null)
			{
				funnelCoreGraphics = GetComponentInChildren<FunnelCoreGraphics>(true);
			}
			return funnelCoreGraphics;
        }
	}
	PotionaryGame GamePanel {
		get {
			// Found once in the scene and cached for later calls.
			if (gamePanel == null) {
				gamePanel = FindObjectOfType<PotionaryGame> ();
			}
			return gamePanel;
		}
	}
	public List<Tools.Geo.Edge> GetAttachmentEdgePoints()
	{
		// Stays null until a usable wall is found, so callers must handle a null list as well as
		// an empty one.
		List<Tools.Geo.Edge> attachmentPhysicsEdges = null;
		for(int i=0; i<attachments.Count; ++i)
		{
			Funnel funnelAttachment = attachments[i] as Funnel;
			// Stops at the first funnel whose physics or wall is missing or has no points, so
			// later funnels are skipped and the result is null if this happens at index 0.
			if(funnelAttachment.FunnelPhysics == null || funnelAttachment.FunnelPhysics.Wall == null || funnelAttachment.FunnelPhysics.Wall.points.Length == 0){break;}
			attachmentPhysicsEdges = HelperMethods.InstantiateListIfNeeded<Tools.Geo.Edge> (attachmentPhysicsEdges);
			
			List<Vector2> edgePoints = new List<Vector2>(funnelAttachment.FunnelPhysics.Wall.points);

			// Each edge spans the wall's first and third points and carries the funnel's opening
			// angle.
			attachmentPhysicsEdges.Add(new Tools.Geo.Edge(edgePoints[0], edgePoints[2], funnelAttachment.FunnelPhysics.AngleOpening));
		}
		return attachmentPhysicsEdges;
	}

	public override void Set(bool setAs)
	{
		// The base runs first, then the physics object, this object, the physics component and the
		// graphics follow the same flag.
		base.Set (setAs);
		PhysicsCore.gameObject.SetActive(setAs);
		gameObject.SetActive (setAs);

		FunnelCorePhysics.Set(setAs);
		FunnelCoreGraphics.Set(setAs);
	}
	public List<Goal> CommonFunnelGoals
	{
		get {
			// Holds each goal once, in the order attachments first give it; Contains keeps repeats
			// out.
			List<Goal> funnelGoals = new List<Goal> ();
			for (int i=0; i<attachments.Count; ++i) {
				if (!funnelGoals.Contains (attachments [i].GetGoal ())) {
					funnelGoals.Add (attachments [i].GetGoal ());
				}
			}
			return funnelGoals;
		}
	}
	
	public void UpdateGraphicsData(ColorWheelScriptableObject scrObj)
	{
		// A null definition leaves every attachment's graphics settings unchanged.
		if(scrObj == null)
		{return;}
		for(int i=0; i<attachments.Count; ++i)
		{
			// Copies the fill timing, edge widths, segment count, backdrop and lid settings from
			// the shared definition into each funnel's graphics.
			FunnelGraphics funner = attachments[i].Graphics as FunnelGraphics;
			funner.SecsToFill = scrObj.secsToFillSegment;
			funner.EdgeLineWidthWorld = scrObj.funnelGfxEdgeWidthWorld;
			funner.MinimumFillLineWidthWorld = scrObj.minmumSegmentFillWidthWorld;
			funner.FunnelFillerSegmentCount = scrObj.funnelFillerSegmentCount;

			funner.BackDropWidthWorld = scrObj.BackDropWidthWorld;
			funner.BackDropRadius = scrObj.BackDropRadius;
			funner.BackDropSidePaddingDegrees = scrObj.BackDropSidePaddingDegrees;
			funner.BackDropAlpha = scrObj.BackDropAlpha;

			funner.LidWidthWorld = scrObj.LidWidthWorld;
			funner.LidRadius = scrObj.LidRadius;
			funner.LidSidePaddingDegrees = scrObj.LidSidePaddingDegrees;
			funner.LidAlpha = scrObj.LidAlpha;
		}
	}
	protected override void ReturnItemToPool(Attachable attachment)
	{
		base.ReturnItemToPool(attachment);
	}
	public override List<Attachable> CreateAttachments()
	{
		return base.CreateAttachments();
	}
	private void UpdateAttachmentPhysics()
	{
		for(int i=0; i<attachments.Count; i++)
		{
			Funnel attachment = attachments[i] as Funnel;

			FunnelPhysics funnelPhysics = attachment.FunnelPhysics;

			// The main physics node is frozen and kinematic, so the funnels move only through its
			// transform.
			FunnelCorePhysics.MainPhysicsNode.isKinematic = true;
			FunnelCorePhysics.MainPhysicsNode.interpolation = RigidbodyInterpolation2D.None;
			FunnelCorePhysics.MainPhysicsNode.constraints = RigidbodyConstraints2D.FreezeAll;

			// Reuses a funnel's existing physics, or takes one from the pool, parented to the main
			// node with zero offset and the attachment's local scale. The pool must already be set
			// by SetAttachmentPhysicsPool.
			if(funnelPhysics==null)
			{
				funnelPhysics = (FunnelPhysics)myAttachmentPhysicsPool.GetItem(FunnelCorePhysics.MainPhysicsNode.transform, Vector3.zero, attachment.transform.localScale).Item;
			}

			funnelPhysics.Funnel = attachment;
			FunnelCorePhysics.MainPhysicsNode.transform.localPosition = -Vector3.zero;
			
			FunnelCorePhysics.MainPhysicsNode.transform.localRotation = Quaternion.identity;

			funnelPhysics.gameObject.name = string.Format("Funnel Physics {0}", i.ToString());
			attachment.FunnelPhysics = funnelPhysics;
			
			funnelPhysics.transform.localPosition = Vector3.zero;
			funnelPhysics.transform.localRotation = Quaternion.identity;

			
			// Colliders must be built first, since the wall points read next come from them.
			funnelPhysics.SetColliders(Vector3.zero, attachmentAngleSize, OuterRadius);

			// The wall's first and third points set the ends of the outer rim.
			Vector2 outerRimP1 = funnelPhysics.Wall.points[0];
			Vector2 outerRimP2 = funnelPhysics.Wall.points[2];

			funnelPhysics.SetFunnelOuterRim(outerRimP1, outerRimP2);

			funnelPhysics.Rigidbody2D.isKinematic = true;
			funnelPhysics.Rigidbody2D.interpolation = RigidbodyInterpolation2D.None;
			funnelPhysics.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeAll;

			// The attachment, its graphics and its physics are switched on only after the physics
			// is fully placed.
			if(!attachment.gameObject.activeSelf){attachment.gameObject.SetActive(true);}
			attachment.EnableGraphics();
			if(!funnelPhysics.gameObject.activeSelf){funnelPhysics.gameObject.SetActive(true);}
        }
	}
	public void SetAttachmentPhysics()
	{
		// Expects an object tagged "Funnel Physics Pool" carrying an AttachmentPhysicsPool.
		GameObject funnelPhysicsPool = GameObject.FindGameObjectWithTag ("Funnel Physics Pool");
		AttachmentPhysicsPool pool = funnelPhysicsPool.GetComponent<AttachmentPhysicsPool>();
		SetAttachmentPhysicsPool (pool);
		UpdateAttachmentPhysics();
	}
	public void SetAttachmentPhysicsPool(AttachmentPhysicsPool pool)
	{
		// Only the first non-null pool is kept; later calls, and calls made before PhysicsCore
		// exists, change nothing.
		if (myAttachmentPhysicsPool != null || pool == null || PhysicsCore == null) { return; }

		myAttachmentPhysicsPool = pool;
		FunnelCorePhysics.SetAttachmentPhysicsPool(pool);
	}
	public override void SetCoreMemberData (int index, ref CoreData data)
	{
		base.SetCoreMemberData (index, ref data);
		// Goes through the property so the collider radius follows the loaded value.
		InnerRadius = data.InnerCircleRadius;
		
		TransformOverTime transformer = MainCore.GetComponent<TransformOverTime>();
		if(transformer!=null)
		{
			// Enables rotation on the Z axis and loads its constant speed, varying speed and tween
			// settings; without a TransformOverTime only the radius is applied.
			transformer.Z = true;
			transformer.ZConst = data.ConstSpeedPSec;
			transformer.ZVary = data.VarSpeedPSec;
			transformer.TweenAdditionEaseType = data.TweenAdditionEaseType;
			transformer.TweenInterval = data.TweenInterval;
			transformer.IsTweening = data.IsTweening;
		}
	}
	public override void GetCoreMemberData (out CoreData data)
	{
		// Mirrors SetCoreMemberData, reading the same fields back into the data.
		base.GetCoreMemberData (out data);
		data.InnerCircleRadius = innerCircleRadius;
		
		TransformOverTime transformer = MainCore.GetComponent<TransformOverTime>();
		if(transformer!=null)
		{
			data.ConstSpeedPSec = transformer.ZConst;
			data.VarSpeedPSec = transformer.ZVary;
			data.TweenAdditionEaseType = transformer.TweenAdditionEaseType;
			data.TweenInterval = transformer.TweenInterval;
			data.IsTweening = transformer.IsTweening;
		}
	}
	protected override void Init()
	{
		// Returns early on repeat calls, so listeners are added only once.
		if(inited) {return;}
		base.Init();

		MainCore.GetComponent<TransformOverTime>().SetTween(true);

		if ( PhysicsCore != null && FunnelCorePhysics != null ) 
		{
			// Physics starts inactive and takes its inner and outer radii from this core, ready
			// for Set(true).
			FunnelCorePhysics.gameObject.SetActive(false);
			FunnelCorePhysics.InnerRadius = InnerRadius;
			FunnelCorePhysics.OuterRadius = OuterRadius;
		}

		Messenger.AddListener( this, Events.kFunnelEntranceEntered );
		Messenger.AddListener( this, Events.kFunnelEntranceLeft );
		Messenger.AddListener( this, Events.kFunnelHit );
		Messenger.AddListener( this, Events.kGameReset );
		Messenger.AddListener(this, Events.kGameRetry);

		Application.targetFrameRate = 60;

		// Runs after the listeners are added so the target text and funnel targets show from the
		// first frame.
		UpdateOutput();
	}
	public override void Reset()
	{
		base.Reset ();

		TransformOverTime transformer = MainCore.GetComponent<TransformOverTime>();
		if(transformer!=null)
		{
			// Stops the tween and clears the rotation, so the core starts again from a fixed
			// angle.
			transformer.SetTween(false);
		}
		
		transform.rotation = Quaternion.identity;
	}
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	// Use this for initialization
	public void Start ()
	{
		Init ();
	}

	public void AddBall(Ball toAdd)
	{
		toAdd.Digest();
	}
	public override void UpdateOutput()
	{
		base.UpdateOutput();
		// The text shows the launcher's ball pool size.
		UpdateTargetText(GamePanel.Launcher.BallPoolSize.ToString());

		for(int i=0; i<attachments.Count; ++i)
		{
			(attachments[i] as Funnel).UpdateTargets(false);
		}
	}
	void UpdateTargetText(string text)
	{
		if ( targetText != null ) {
			targetText.text = text;
		}
	}
	public void SetAllFunnelTriggersExcept(int exceptFunnel, bool setTo)
	{
		for(int i=0; i<attachments.Count; ++i)
		{
			// The funnel at exceptFunnel keeps its walls as they are, while every other funnel
			// gets setTo; an index outside the list changes all of them.
			if(i != exceptFunnel)
			{
				(attachments[i] as Funnel).SetWallsAsTriggers(setTo);
			} 
		}
	}
	// Update is called once per frame
	protected override void Update ()
	{
		base.Update();
		// Cleared after the base update so the flag only reports changes made since this point.
		transform.hasChanged = false;
	}
	public override void OnIncomingEvent ( Events eventID, EventData data )
	{
		base.OnIncomingEvent(eventID, data);
		switch (eventID) {
		// The event data holds the index of the funnel whose entrance the ball crossed.
		case Events.kFunnelEntranceEntered: {
			int funnelIndex = data.GetData<int>();
			SetAllFunnelTriggersExcept(funnelIndex, true);
		}
			break;
		// Undoes the trigger change made on entry, again skipping the same funnel.
		case Events.kFunnelEntranceLeft: {
			int funnelIndex = data.GetData<int>();
			SetAllFunnelTriggersExcept(funnelIndex, false);
		}
			break;
		case Events.kFunnelHit:
			UpdateOutput();
			break;
		case Events.kGameReset:
			UpdateOutput();
			break;
		}
	}
	public override void OnGet ()
	{
		base.OnGet();
	}

	void LateUpdate()
	{
		// Redraws each debug line every frame once it has been built.
		if(debugVectorLines != null)
		{
			for(int i=0; i<debugVectorLines.Count; ++i)
			{
				debugVectorLines[i].Draw();
			}	
		}
	}
	protected override void DrawDebugLines ()
	{
		base.DrawDebugLines ();
		bool rebuild = true;
		// Nothing is drawn unless debug drawing is on and the physics object is active.
		if (!debugDrawGeometry || !FunnelCorePhysics.gameObject.activeSelf) 
		{
			return;
		}

		// n is the angle step in radians; with debugDrawAccuracy 1 it is about 0.159, giving 40
		// points around the circle before the closing point.
		float n = debugDrawAccuracy / (2*Mathf.PI);
		if (Mathf.Approximately (n, 0.0F)) {return;}
		PointGroup innerCircleVertices = new PointGroup ();
		List<Color32> lineColours = new List<Color32> ();
		innerCircleVertices.col = Color.green / 2.0F;
		Vector3 pointZero = Vector3.zero;
		
		// The type is fixed to Continuous, so every vertex adds a colour and the Discrete branch
		// is not taken.
		LineType type = LineType.Continuous;
		for ( float angle = 0.0F; angle < 2 * Mathf.PI; angle += n )
		{
			float px = innerCircleRadius * Mathf.Cos ( angle );
			float py = innerCircleRadius * Mathf.Sin ( angle );
			Vector3 newVert = new Vector3(px, py, 1.0F);
			
			// The first vertex is kept so it can close the circle after the loop.
			if( Mathf.Approximately(angle, 0.0F) )
			{
				pointZero = newVert;
				innerCircleVertices.points.Add(pointZero);
			}
			else
			{
				innerCircleVertices.points.Add(newVert);
			}
			
			Color lineColor = Color.white;
			// The hue follows the angle in degrees and the brightness is 0.5 + 0.5 × inner/outer,
			// held within 0–1; for radii 1.5 and 3 it is 0.75.
			HelperMethods.HSVtoRGB( out lineColor.r, out lineColor.g, out lineColor.b, angle * Mathf.Rad2Deg, 1.0F, Mathf.Min(Mathf.Max(0.5F + ((innerCircleRadius / OuterRadius) * 0.5F), 0.0F), 1.0F) );
			
			if(type == LineType.Discrete)
			{
				if(innerCircleVertices.points.Count % 2 == 0)
				{
					lineColours.Add(lineColor.ToColor32());
				}
			}
			else if(type == LineType.Continuous)
			{
				lineColours.Add(lineColor.ToColor32());
			}
		}
		innerCircleVertices.points.Add(pointZero);
		
		// The circle line is made only when the list is empty; the edge and polygon lines after it
		// are each made once, matched by name.
		if(debugVectorLines.Count == 0)
		{
			debugVectorLines.Add(new VectorLine("Debug Draw Core CircleCollider",innerCircleVertices.points, 1.0f, type, Joins.Weld));
			debugVectorLines.GetLastMember ().drawTransform = transform;
			debugVectorLines.GetLastMember ().lineType = LineType.Continuous;
			
			debugVectorLines.GetLastMember ().SetColors(lineColours);
			debugVectorLines.GetLastMember ().smoothColor = true;
			
			rebuild = false;

		}
		
		//EdgeCollider2Ds
		EdgeCollider2D[] edgeCollections = GetComponentsInChildren<EdgeCollider2D>();
		for(int i=0;i<edgeCollections.Length;++i)
		{
			string nameOfEdge = string.Format("Debug Draw Funnel Core Edges {0}", i.ToString());
			VectorLine existingVectorLine = debugVectorLines.Find(x => x.name == nameOfEdge);
			if(existingVectorLine == null)
			{
				List<Vector3> edgePoints = new List<Vector3>();
				debugVectorLines.Add(new VectorLine(nameOfEdge, edgePoints, 1.0f, type, Joins.Weld));
				for (int point = 0; point < edgeCollections[i].points.Length; point++) 
				{
					Vector3 newEdgePoint = edgeCollections[i].points[point];
					edgePoints.Add(newEdgePoint);
				}
				debugVectorLines.GetLastMember ().drawTransform = edgeCollections[i].transform;
				
				Color edgeColor = Color.yellow;
				// A colour is given for each segment, one fewer than the points.
				debugVectorLines.GetLastMember ().SetColors(Enumerable.ToList(Enumerable.Repeat(edgeColor.ToColor32(), edgePoints.Count-1)));
				debugVectorLines.GetLastMember ().color = edgeColor.ToColor32();
				debugVectorLines.GetLastMember ().SetColor(edgeColor.ToColor32());
				
				rebuild = false;
			}
		}
		
		//PolygonCollider2Ds
		PolygonCollider2D[] polyCollections = GetComponentsInChildren<PolygonCollider2D>();
		for(int i=0;i<polyCollections.Length;++i)
		{
			string nameOfPoly = string.Format("Debug Draw Funnel Core Polygon {0}", i.ToString());
			VectorLine existingVectorLine = debugVectorLines.Find(x => x.name == nameOfPoly);
			if(existingVectorLine == null)
			{
				List<Vector3> edgePoints = new List<Vector3>();
				debugVectorLines.Add(new VectorLine(nameOfPoly, edgePoints, 1.0f, type, Joins.Weld));
				for (int point = 0; point < polyCollections[i].points.Length; point++) {
					Vector3 newEdgePoint = polyCollections[i].points[point];
					edgePoints.Add(newEdgePoint);
				}
				// Repeats the first point so the polygon outline closes.
				edgePoints.Add(edgePoints.GetFirstMember ());
				debugVectorLines.GetLastMember ().drawTransform = polyCollections[i].transform;
				
				Color edgeColor = Color.blue;
				debugVectorLines.GetLastMember ().SetColors(Enumerable.ToList(Enumerable.Repeat(edgeColor.ToColor32(), edgePoints.Count-1)));
				debugVectorLines.GetLastMember ().color = edgeColor.ToColor32();
				debugVectorLines.GetLastMember ().SetColor(edgeColor.ToColor32());
				
				rebuild = false;
			}
		}
		
		// When any line was added, each one found by name is moved to local z -1.
		if(!rebuild)
		{
			for(int i=0; i<debugVectorLines.Count; ++i)
			{
				GameObject lineObject = GameObject.Find(debugVectorLines[i].name);
				if(lineObject != null)
				{
					Vector3 lp = lineObject.transform.localPosition;
					lp.z = -1.0f;
					lineObject.transform.localPosition = lp;
				}
			}
		}
	}
}

/// <summary>
/// Plain holder for a list of points and one colour, used to build the debug circle.
/// </summary>
public class PointGroup
{
	public List<Vector3> points;
	public Color col;

	public PointGroup()
	{
		points = new List<Vector3>();
		col = Color.white;
	}
}
