using UnityEngine;
using System;
using Vectrosity;

/// <summary>
/// Data structure that hosts all properties and attributes pertaining to a Vectrosity Line Circle rendered by <see cref="CircleRendererDelegate"/>.
/// </summary>
[Serializable]
public class CircleData : IEquatable<CircleData>
{
	/// <summary>
	/// Circle category, which is used to create looks for wheel Elements such as the Board, Background, etcpp...
	/// </summary>
	public WheelElements circleType;

	/// <summary>
	/// Line width in Units of the World Coordinate System.
	/// </summary>
	[Range ( 0.000001f, 5.0f )]
	public float lineWidthWorld = 1.0f;

	/// <summary>
	/// Radius in Units of the World Coordinate System.
	/// </summary>
	[Range ( 0.000001f, 5.0f )]
	public float radius = 1.0f;

	///<summary>
	/// Determines whether this circle will be textured in a continuous gradient or with jagged colors..
	/// </summary>
	public bool smoothColour = false;

	///<summary>
	/// Number of vertices along the circle diameter.
	/// </summary>
	[Range ( 3, 256 )]
	public int segments = 24;

	/// <summary>
	/// Name of this Line Circle in the Unity Hierachy window.
	/// </summary>
	public string name = "Circle";

	/// <summary>
	/// Uses independet colours. Will ignore alpha if TRUE.
	/// </summary>
	public bool useSolidColour = false;

	/// <summary>
	/// Determine whether to visually draw this circle.
	/// </summary>
	public bool drawCircle = true;

	/// <summary>
	/// Determines re-draw behaviour at runtime.
	/// </summary>
	public bool reDraw = false;

	/// <summary>
	/// Color used if useSolidColour is true.
	/// </summary>
	public Color solidColour;

	///<summary>
	///Saturation factor of the alpha blending.
	/// </summary>
	[Range ( 0f, 1.0f )]
	public float hsvSaturation = 1.0f;

	/// <summary>
	/// Value factor of the alpha blending.
	/// </summary>
	[Range ( 0f, 1.0f )]
	public float hsvValue = 1.0f;

	/// <summary>
	/// Alpha of the alpha blending.
	/// </summary>
	[Range ( 0f, 1.0f )]
	public float alpha = 1.0f;

	public bool capsOn;

	/// <summary>
	/// Triangle type at polygon line joins..
	/// </summary>
	public Joins joinsType = Joins.Weld;

	/// <summary>
	/// Serialized so that instances loaded from the inspector keep inited, and Init does not
	/// overwrite their values.
	/// </summary>
	[SerializeField]
	bool inited = false;

	float zDrawPos;

	/// <summary>
	/// Unity Engine native Transform which this object will be parented with.
	/// </summary>
	public Transform parent;


	/// <summary>
	/// Initialises a new instance of the CircleData class.
	/// </summary>
	public CircleData ()
	{
		Init ();
	}

	/// <summary>
	/// Initialises a new instance of the CircleData by performing a shallow copy on a CircleData object.
	/// </summary>
	/// <param name="copy">CircleData to copy.</param>
	public CircleData ( CircleData copy )
	{
		circleType = copy.circleType;

		lineWidthWorld = copy.lineWidthWorld;
		radius = copy.radius;
		smoothColour = copy.smoothColour;
		segments = copy.segments;

		useSolidColour = copy.useSolidColour;
		drawCircle = copy.drawCircle;
		reDraw = copy.reDraw;

		solidColour = copy.solidColour;

		hsvSaturation = copy.hsvSaturation;

		hsvValue = copy.hsvValue;

		alpha = copy.alpha;
		zDrawPos = copy.zDrawPos;
		parent = copy.parent;
		name = copy.name;

		capsOn = copy.capsOn;
		joinsType = copy.joinsType;

		inited = true;
	}

	/// <summary>
	/// Gets the line width in pixels.
	/// </summary>
	/// <value>The line width pixels.</value>
	public float LineWidthPixels
	{
		get
		{
			return Helper.GetWorldPointsToPixels ( lineWidthWorld );
		}
	}

	/// <summary>
	/// Draw position perpendicular to the draw surface.
	/// </summary>
	/// <value>The z draw pos.</value>
	public float ZDrawPos
	{
		get
		{
			return zDrawPos;
		}
		set
		{
			zDrawPos = value;
		}
	}

	/// <summary>
	/// Initialises the fields this object with the default settings.
	/// </summary>
	public void Init ()
	{
		// Runs once. After that the call does nothing, so values set later are never reset.
		if ( inited == true )
		{
			return;
		}

		//defined in World Space
		lineWidthWorld = 0.1f;

		radius = 2.0f;

		//smooth transition to color list one entry to the next
		smoothColour = true;

		//number of vertices per circle line; max is 256
		segments = 24;

		useSolidColour = false;
		drawCircle = true;
		reDraw = false;
		// Goes through Color32, so the channels are limited to 8-bit steps; white stays white.
		solidColour = HelperMethods.ToColor32 ( Color.white );
		hsvSaturation = 1.0f;
		hsvValue = 1.0f;
		alpha = 1.0f;

		zDrawPos = 0.0f;

		//if parented to an object...
		parent = null;

		capsOn = false;

		inited = true;
	}

	/// <summary>
	/// Equality uses the name only, so two circles with the same name count as equal whatever their
	/// other settings are.
	/// </summary>
	public bool Equals ( CircleData other )
	{
		return ( other != null && name == other.name );
	}
}
