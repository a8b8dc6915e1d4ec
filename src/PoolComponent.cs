using System;

using UnityEngine;

// For drawable object(primitive, text, etc) to be pooled.
// A prefab should exist and have the appropriate MonoBehaviour such as PoolVectorLine
[Serializable]
public class PoolComponent<ItemType> : IPoolable<ItemType> where ItemType : Component
{
  private ItemType item;

  /// <summary>
  /// Loads and instantiates the prefab at construction. The prefab must carry an ItemType
  /// component.
  /// </summary>
  public PoolComponent(string prefabPath)
  {
    UnityEngine.Object loadedPrefab = Resources.Load(prefabPath);
    item = GameObject.Instantiate(loadedPrefab as GameObject)
      .GetComponent<ItemType>();
  }

  public ItemType Item { get { return item; } }

  /// <summary>
  /// Taking and returning only toggle the GameObject's active state.
  /// </summary>
  public void OnGet()
  {
    item.gameObject.SetActive(true);
  }

  public void OnReturn()
  {
    item.gameObject.SetActive(false);
  }
}
