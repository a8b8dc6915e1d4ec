/*
 * Base for serializable save records; subclasses set the protected index, read back through Index.
 */
using UnityEngine;

[System.Serializable]
public abstract class SaveData
{
	#region member_variables
	protected int index;
	#endregion
	
	#region private_methods
	protected SaveData(int index)
	{
		
	}
	#endregion
	
	#region public_methods
	public int Index
	{
		get
		{
			return index;
		}
	}
	#endregion
}
