namespace Constants
{
	/// <summary>
	/// The game-state messages; UIMessagesDictionary gives the text of each.
	/// </summary>
	public enum UIMessages
	{
		kEmpty,
		kTapToStart,
		kSwish,
		kLucky,
		kPassThrough,
		kBlocked,
		kInOut
	}
}
