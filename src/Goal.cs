using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A class that stores data for goal mechanics.
/// </summary>
[Serializable]
public class Goal :  IEquatable<Goal>{

	private GoalBluePrint myBlueprint;

	/// <summary>
	/// Defines a goal required multiple interactions to reach.
	/// </summary>
	protected List<Attachable> linkedAttachments;
	
	public Goal(){
		myBlueprint = null;
		linkedAttachments = null;
		Init();
	}

	/// <summary>
	/// The blueprint is shared, not copied, so setting ColourType on this goal changes every goal
	/// built from the same blueprint.
	/// </summary>
	public Goal(GoalBluePrint copy){
		myBlueprint = copy;
		Init ();
	}

	//	properties

	public virtual int TotalTarget{
		// Throws when the goal was built with no blueprint; check Assert first.
		get{
			return myBlueprint.TotalTarget;
		}
	}

	/// <summary>
	/// Return false if a goal should not be checked for.
	/// </summary>
	/// <value><c>true</c> if assert; otherwise, <c>false</c>.</value>
	public bool Assert{
		get{
			return myBlueprint != null;
		}
	}

	public int ColourType{
		get {
			return myBlueprint.colourType;
		}
		set{
			myBlueprint.ColourType = value;
		}
	}

	public int LinkedAttachmentCount{
		get{
			return linkedAttachments != null ? linkedAttachments.Count : 0;
		}
	}

	/// <summary>
	/// The base goal always reports no remaining targets; subclasses override this.
	/// </summary>
	public virtual int RemainingTargetCount{
		get{
			return 0;
		}
	}

	/// <summary>
	/// Reset this instance.
	/// </summary>
	public virtual void Reset(){
		if (linkedAttachments != null) {
			linkedAttachments.Clear ();
		}
	}

	public virtual void Init(){
	}

	/// <summary>
	/// Duplicate links are ignored, so each attachable is held at most once.
	/// </summary>
	public virtual void AddAttachableLink(Attachable funnel){
		if (linkedAttachments == null) {
			linkedAttachments = new List<Attachable>();
		}
		if (!linkedAttachments.Contains (funnel)) {
			linkedAttachments.Add (funnel);
		}
	}

	public virtual void RemoveAttachableLink(Attachable funnel){
		if (linkedAttachments == null) {
			return;
		}

		if (linkedAttachments.Contains (funnel)) {
			linkedAttachments.Remove (funnel);
		}
	}

	public GoalBluePrint GetBluePrint(){
		return myBlueprint;
	}

	public bool Equals(Goal other)
	{
		// A goal without a blueprint never equals anything, not even itself.
		return other != null && Assert && other.Assert && ColourType == other.ColourType && myBlueprint.Equals (other.myBlueprint);
	}
}
