/*
 * Serializable record of one panel type with its scene objects and resource prefab paths, where
 * both lists are indexed by the same slot; GetPanelObject returns a cached object for a slot or
 * lazily instantiates that slot's prefab and caches it.
 */
using UnityEngine;
using System.Collections.Generic;

// Convert to serializable so that the references to the UI Panel can last

[System.Serializable]
public class UIPanel
{
	[SerializeField]
	UIPanelManager.UIPanels		panelType;
	[SerializeField]
	GameObject[]				panelObjects;

	[SerializeField]
	List<string>				prefabPaths;

	UIPanelManager				panelManager;

	/// <summary>
	/// A null manager is logged but still stored, so the panel is built either way.
	/// </summary>
	public UIPanel(UIPanelManager.UIPanels panelType, UIPanelManager panelManager)
	{
		if (panelManager == null)
		{
			Debug.LogError ( "UIPanel constructor has been given a null reference of panelManager" );
		}

		this.panelManager = panelManager;
		
		this.panelType = panelType;
	}

	public UIPanelManager.UIPanels PanelType
	{
		get { return panelType; }
	}
	public GameObject[] PanelObjects
	{
		get { return panelObjects; }
	}

	/// <summary>
	/// Parenting uses the panelManager argument, not the stored field.
	/// </summary>
	public GameObject GetPanelObject(int index, UIPanelManager panelManager)
	{
		if(index >= 0 && panelObjects.Length > index &&  panelObjects[index] != null)
		{
			return panelObjects[index];
		}
		else if (index >= 0 && prefabPaths.Count > index)
		{
			GameObject prefab = Tools.AssetLoader.GetResource<GameObject> ( prefabPaths[index] );
			
			if (prefab != null)
			{	
				// A shorter panelObjects array grows to one slot per prefab path.
				if (panelObjects.Length <= index)
				{
					// Growing to prefabPaths.Count keeps existing entries; e.g. one object and
					// three paths, asking for index 2 gives an array of three with slot 0 kept and
					// slot 2 filled.
					System.Array.Resize(ref panelObjects, prefabPaths.Count);
				}
				panelObjects[index] = GameObject.Instantiate<GameObject> ( prefab );
				// Parented with world position kept, then reset to the parent's origin at unit
				// scale.
				panelObjects[index].transform.SetParent ( panelManager.transform, true );
				panelObjects[index].transform.localPosition = Vector3.zero;
				panelObjects[index].transform.localScale = Vector3.one;
				return panelObjects[index];
			}
		}
		
		// Reached for a negative index, an index past both lists, or a prefab that fails to load.
		return null;
	}
}
