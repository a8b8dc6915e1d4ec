/*
 * A product's save state: locked, owned, or chosen for play.
 */
namespace Constants
{
	public enum ProductSaveState
	{
		kLocked,
		kUnlocked,
		kSelected
	}
}
