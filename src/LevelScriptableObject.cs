/*
 * A level asset that pairs a Level with its colour pack and wheel graphics, and compares by level
 * index so a list of these can be sorted.
 */
using System;
using UnityEngine;

public class LevelScriptableObject : ScriptableObject, IComparable<LevelScriptableObject> {

	public GameColoursScriptableObject gameColoursScrObj;
	public ColorWheelScriptableObject wheelGraphicsScrObj;
	public Level level;
	public string objectName = "Level";

	/// <summary>
	/// Sorts ascending by level.Index: if this Index is 3 and the other's is 5, the result is -1
	/// and this asset comes first. A missing level or other asset gives 0, so it counts as equal.
	/// </summary>
	public int CompareTo(LevelScriptableObject other){
		if (level == null) {
			return 0;
		}

		if (other == null) {
			return 0;
		}

		if (other.level == null) {
			return 0;
		}

		if (other.level.Index == level.Index) {
			return 0;
		} else if(other.level.Index < level.Index) {
			return 1;
		} else if(other.level.Index > level.Index){
			return - 1;
		}

		return  0;
	}

}
