/*
 * A level's save state: locked, playable, or finished.
 */
namespace Constants
{
	public enum LevelSaveState
	{
		kLocked,
		kActive,
		kCompleted
	}
}
