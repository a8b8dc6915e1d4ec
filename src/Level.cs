/*
 * Serialized setup data for one level, edited in the Unity inspector: game mode, extra balls,
 * colour switching and linking options, ball size, and the funnel, blocker and conveyor setups.
 * Other code reads the settings through read-only properties.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This class is a data structure for holding critical setup information 
/// for game play. It also house critical parameters that affect the 
/// behaviour of this level. This class should be managed by
/// LevelManager.
/// </summary>
[Serializable]
public class Level {

	[Header("Index is very important, maintain that index value is equal to file name index")]

	[SerializeField] protected int index;
	[Header("Game Mode String")]
	[SerializeField] protected string gameModeName;

	[Header(" ")]
	[SerializeField] private int extraBallCount;

	/// <summary>
	/// With these defaults a level links colours (true) and does not switch them (false), the
	/// combination the header allows.
	/// </summary>
	[Header("Switching Colours is only possible when not linking colours")]
	[SerializeField] private bool switchColours = false;
	[SerializeField] private float switchColourInterval;


	[Header("Linking Colours allows sharing of target count between colours")]
	[SerializeField] private bool linkColours = true;

	/// <summary>
	/// The attribute only limits the inspector slider to 0.05 through 2; BallSize returns the
	/// stored value as it is.
	/// </summary>
	[SerializeField] [Range(0.05f,2)] private float ballSize = 1.0f;

	[Header(" ")]
	public List<FunnelCoreSetup> funnelCores = new List<FunnelCoreSetup>();
	[Header(" ")]
	public List<BlockerCoreSetup> blockerCores = new List<BlockerCoreSetup>();

	[Header(" ")]
	public List<BlockerConveyorSetup> blockerConveyors = new List<BlockerConveyorSetup>();

	/// <summary>
	/// Index, extra balls, colour switching and ball size are read through the copy's properties.
	/// The three setup lists start empty instead of sharing the source's lists.
	/// </summary>
	public Level(Level copy, List<FunnelGoal> goals){
		index = copy.Index;
		gameModeName = copy.gameModeName;
		extraBallCount = copy.ExtraBallCount;
		switchColours = copy.SwitchColours;
		linkColours = copy.linkColours;
		ballSize = copy.BallSize;

		funnelCores = new List<FunnelCoreSetup>();
		blockerCores = new List<BlockerCoreSetup>();
		blockerConveyors = new List<BlockerConveyorSetup>();
	}

	/// <summary>
	/// LevelScriptableObject.CompareTo sorts level assets by this value.
	/// </summary>
	public int Index{
		get { 
			return index; 
		}
	}

	public string GameMode{
		get{
			return gameModeName;
		}
	}

	public int ExtraBallCount {
		get {
			return extraBallCount;
		}
	}

	public bool LinkColours {
		get {
			return linkColours;
		}
	}

	public bool SwitchColours{
		get { 
			return switchColours;
		}
	}

	public float SwitchColourInterval{
		get{
			return switchColourInterval;
		}
	}

	public float BallSize{
		get{
			return ballSize;
		}
	}
}
