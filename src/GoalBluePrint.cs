/*
 * Holds the settings shared by goals of one kind: a target count, a colour type and a tag. Goal
 * reads its target and colour through it, and Goal.Equals defers to Equals here.
 */
using System;
using UnityEngine;

/// <summary>
/// The GoalBluePrint stores
/// a template for goal objects
/// that uses the same goal type.
/// </summary>
[Serializable]
public class GoalBluePrint {

	[SerializeField]
	public int totalTarget;

	[SerializeField]
	string tagID = string.Empty;

	/// <summary>
	/// -1 is the default colour type for a blueprint that was deserialized rather than built with a
	/// constructor.
	/// </summary>
	[SerializeField]
	public int colourType = -1;

	public GoalBluePrint(int colourType){
		totalTarget = 0;
		this.colourType = colourType;
	}

	public GoalBluePrint (GoalBluePrint copy){
		this.totalTarget = copy.totalTarget;
		this.colourType = copy.colourType;
		this.tagID = copy.tagID;
	}

	public string TagID{
		get{ 
			return tagID;
		}
		set{
			tagID = value;
		}
	}

	public virtual int TotalTarget{
		get{
			return totalTarget;
		}
	}

	public int ColourType{
		get{
			return colourType;
		}
		set{
			colourType = value;
		}
	}

	/// <summary>
	/// Equality compares only colour type and tag, so two blueprints with different totalTarget
	/// values still count as equal.
	/// </summary>
	public bool Equals(GoalBluePrint other)
	{
		return other != null && ColourType == other.ColourType && tagID == other.tagID;
	}
}
