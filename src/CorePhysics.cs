/*
 * Abstract base that makes a core's Rigidbody2D follow the rotation of the RotateOverTime
 * transform under the core, once its fixed joints have been enabled. A kinematic body is driven
 * from FixedUpdate by copying that transform's angle. A non-kinematic body is driven from Update,
 * adding up each frame's applied z rotation and passing the total to MoveRotation. SetJoints
 * configures and enables the collected FixedJoint2D list, and ClearJoints destroys it and allows
 * SetJoints to run again.
 */
using UnityEngine;
using Vectrosity;
using System.Collections.Generic;

public abstract class CorePhysics : MonoBehaviour {
	[SerializeField]
	protected AttachCore core;
	[SerializeField]
	protected AttachmentPhysicsPool myAttachmentPhysicsPool;
	
	protected Transform leadingTransform;
	/// <summary>
	/// Found on first access and cached; it needs core to be set and a RotateOverTime somewhere
	/// under it, otherwise it throws NullReferenceException.
	/// </summary>
	public Transform LeadingTransform 
	{
		get
		{
			if (leadingTransform == null)
				leadingTransform = core.GetComponentInChildren<RotateOverTime>().transform;
			return leadingTransform;
		}
	}
	[SerializeField]
	protected Rigidbody2D	mainPhysicsNode;
	public void SetAttachmentPhysicsPool(AttachmentPhysicsPool pool)
	{
		// Only the first non-null pool is kept; later calls and null arguments are ignored.
		if (myAttachmentPhysicsPool != null || pool == null) return;
		myAttachmentPhysicsPool = pool;
	}

	public Rigidbody2D   MainPhysicsNode { 
		get { return mainPhysicsNode; } 
		set { mainPhysicsNode = value; } }

	protected float currentRotationAngle;

	public virtual void Set(bool setAs)
	{
		gameObject.SetActive (setAs);
	}

	public virtual void SetComponents(bool setAs)
	{
		Collider2D[] colliders = GetComponentsInChildren<Collider2D> ();
		for (int i = 0; i < colliders.Length; i++) {
			colliders[i].enabled = setAs;
		}
	}

	// Joint methods
	protected List<FixedJoint2D>	joints = new List<FixedJoint2D>();
	
	/// <summary>
	/// Null joints and joints already in the list are ignored.
	/// </summary>
	public void AddJoint(FixedJoint2D col)
	{
		if (col != null){
			if (!joints.Contains(col)){
				joints.Add(col);
			}
		}
	}
	bool jointsEnabled = false;

	/// <summary>
	/// Destroys the joint components and resets jointsEnabled, so the next SetJoints call
	/// configures joints again.
	/// </summary>
	public void ClearJoints()
	{
		for (int i = 0; i < joints.Count; i++) {
			Destroy(joints[i]);
			joints[i] = null;
		}
		joints.Clear();
		jointsEnabled = false;
	}

	/// <summary>
	/// Runs the rotation for non-kinematic bodies only; FixedUpdate handles kinematic ones, so each
	/// frame follows exactly one path.
	/// </summary>
	protected virtual void Update () {
		transform.hasChanged = false;
		if (mainPhysicsNode.isKinematic)
			return;

		UpdateRotation ();
	}

	#region Joint Methods

	
	/// <summary>
	/// Has an effect only while joints are not yet enabled. Joints that are already enabled are
	/// left alone, and disabled ones get a zero anchor, an automatic connected anchor, damping 1
	/// and a very high frequency, which makes the fixed joint very stiff. Passing false leaves
	/// jointsEnabled false, so a later call can still enable them.
	/// </summary>
	public void SetJoints(bool setTo)
	{
		if (!jointsEnabled)
		{
			for (int i = 0; i < joints.Count; i++) {
				if (!joints[i].enabled)
				{
					joints[i].autoConfigureConnectedAnchor = true;
					joints[i].anchor = new Vector2(0.0f, 0.0f);
					joints[i].dampingRatio = 1.0f;
					joints[i].frequency = 1000000000f;
					joints[i].enabled = setTo;
					joints[i].transform.localPosition = Vector3.zero;
				}
			}
			jointsEnabled = setTo;
		}
	}
	
	#endregion


	protected void FixedUpdate () {
		transform.hasChanged = false;
		if (!mainPhysicsNode.isKinematic) {
			return;
		}
		
		UpdateRotation ();
	}
	protected float r;
	
	/// <summary>
	/// Does nothing until SetJoints(true) has run.
	/// </summary>
	private void UpdateRotation()
	{

		if (jointsEnabled)
		{
			if (mainPhysicsNode.isKinematic)
			{
				float alpha;
				Vector3 axis;
				LeadingTransform.localRotation.ToAngleAxis(out alpha, out axis);
				
				float angle = alpha;
				// ToAngleAxis gives an angle from 0 to 360 around some axis. An axis pointing down
				// -z is turned into the matching angle around +z; for example, 90° about -z
				// becomes 270°.
				if (axis.z < 0)
				{
					angle = 360 - alpha;
				}
				// A near-zero angle resets the stored angle without moving the body.
				if (Mathf.Approximately(alpha,      0))
				{
					currentRotationAngle = 0;
				}
				else if (!HelperMethods.IsInf(angle)) {
					MainPhysicsNode.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
					if (angle < 0)
					{
						if (angle < -360)
							angle += 360;
					}
					else
					{
						if (angle > 360)
							angle -= 360;
					}
					currentRotationAngle = angle;
				}
				else
					currentRotationAngle = 0;
			}
			else
			{
				RotateOverTime rot = LeadingTransform.GetComponent<RotateOverTime>();
				// r collects every frame's applied z rotation and is passed to MoveRotation as an
				// absolute angle, so it keeps growing and is never wrapped.
				r += rot.LastTransformApplied.z;

				mainPhysicsNode.MoveRotation(r);
			}
		}
	}

	private List<VectorLine> 	debugVectorLines = new List<VectorLine>();

	bool 						scheduleDebugDrawRefresh;
	bool 						scheduleDebugDraw = true;
	public bool 				ScheduleRebuild { 
		set { scheduleDebugDraw = value; } 
		get { return scheduleDebugDraw; } 
	}
	bool 						debugDrawGeometry;
	/// <summary>
	/// Changing the value switches the active state of every existing debug line; setting the same
	/// value again leaves the lines as they are.
	/// </summary>
	public bool 				DebugDrawGeometry { 
		get { return debugDrawGeometry; } 
		set {
			if (value != debugDrawGeometry){
				if (debugVectorLines != null) {
					for (int i = 0; i < debugVectorLines.Count; ++i) {
						if (debugVectorLines[i] != null){
							debugVectorLines[i].active = value;
						}
					}
				}
			}
			debugDrawGeometry = value;
		}
	}
	
	private void DrawDebugLines()
	{
		if (!debugDrawGeometry)
			return;

		scheduleDebugDraw = false;
	}

	/// <summary>
	/// Turning off also destroys the lines and empties the list, so they have to be built again
	/// before they can be shown.
	/// </summary>
	private void ActivateDebugDraw(bool setAs)
	{
		if (debugVectorLines != null) {
			for (int i = 0; i < debugVectorLines.Count; ++i) {
				if (debugVectorLines[i] != null && debugVectorLines[i].points3 != null){
					debugVectorLines[i].active = setAs;
				}
			}

			if (!setAs) {
				VectorLine.Destroy(debugVectorLines);
				debugVectorLines.Clear();
			}
		}
	}

}
