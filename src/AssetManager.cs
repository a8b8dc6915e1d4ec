using UnityEngine;

/// <summary>
/// Asset manager.
/// Simple interface for AssetManagers.
/// </summary>
public abstract class AssetManager : MonoBehaviour 
{

	#region private
	protected AssetManager()
	{
		
	}
	#endregion
}
