/// <summary>
/// Concatenated name of level file, i.e. 1.Challenge
/// </summary>
[System.Serializable]
public struct LevelID
{
	/// <summary>
	/// 1 - 25 and so on.
	/// </summary>
	public int levelIndex;

	/// <summary>
	/// i.e. Daily Challenge or Challenge
	/// </summary>
	public string gameMode;

	/// <summary>
	/// Inits a level identifier.
	/// </summary>
	/// <param name="index">Index of level.</param>
	/// <param name="gameMode">Game mode.</param>
	public LevelID(int index, string gameMode)
	{
		levelIndex = index;
		this.gameMode = gameMode;
	}

	/// <summary>
	/// Index first, then mode, with a dot between them. Index 1 with mode "Challenge" gives
	/// "1.Challenge".
	/// </summary>
	public override string ToString ()
	{
		return levelIndex + "." + gameMode;
	}
}
