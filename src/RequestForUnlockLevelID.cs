/// <summary>
/// Request for unlock level I.
/// </summary>
[System.Serializable]
public struct RequestForUnlockLevelID
{
	public LevelID 		Target;
	public bool 		AutoProceed;
}
