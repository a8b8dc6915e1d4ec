namespace Constants
{
	/// <summary>
	/// The behaviours a message can be shown with; MessageManager finds the asset of each.
	/// </summary>
	public enum UIMessageBehaviours
	{
		kEmpty,
		kGameInfo,
		kGamePopup,
		kGamePopupChain,
		kGamePopupChainScore
	}
}
