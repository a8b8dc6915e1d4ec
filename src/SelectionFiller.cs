/*
 * Base MonoBehaviour for selection pages that build their entries from Resources prefabs.
 * Subclasses provide PrefabPaths, and GetObject instantiates a prefab and parents it under a root
 * RectTransform, which is either passed in or newly loaded from rootObjectPrefabPath.
 */
using UnityEngine;
using System;
using Constants;
using Random = UnityEngine.Random;
using Vectrosity;

public abstract class SelectionFiller  : MonoBehaviour
{
	protected abstract PrefabPathDictionary PrefabPaths {get;}



	[SerializeField] private string 			rootObjectPrefabPath = "Prefabs/UI/RectTransform";

	protected PrefabPathDictionary 				prefabPaths;

	protected GameObject GetObject(string path, Transform withParent)
	{
		GameObject picked 		= (GameObject)(UnityEngine.Object.Instantiate(Resources.Load(path)));
		GameObject rtGo 		= null;

		// Unity's object check treats a destroyed Transform as missing. A fresh root is named
		// "Button Root" but is not parented anywhere here. In both branches the root gets
		// sizeDelta zero and scale one before the prefab is attached.
		if (!withParent)
		{
			rtGo             	= (GameObject)(UnityEngine.Object.Instantiate(Resources.Load(rootObjectPrefabPath)));
			rtGo.name 			= "Button Root";

			RectTransform rt    = rtGo.GetComponent<RectTransform>();
			rt.sizeDelta        = Vector2.zero;
			rt.localScale       = Vector3.one;

			picked.transform.SetParent (rtGo.transform);
		}
		else
		{
			rtGo                = withParent.gameObject;
			RectTransform rt    = rtGo.GetComponent<RectTransform>();
			rt.sizeDelta        = Vector2.zero;
			rt.localScale       = Vector3.one;

			picked.transform.SetParent (rtGo.transform);
		}

		return picked;
	}
}
