/*
 * Keeps a reusable set of Type components, made from a Resources prefab, so callers borrow and
 * return them instead of instantiating each time. Start tops the pool up to preLoadedObjectCount
 * through PushNewItem, which loads the prefab, instantiates it and registers the new item as
 * inactive. GetItem hands out the first inactive item and grows the pool by one when none is left.
 * ReturnItem moves an item back after looking it up from its component. Subclasses supply
 * DestroyItem, which Clear uses.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public abstract class Pool<Type> : MonoBehaviour where Type : Component
{
  /// <summary>
  /// Every item ever pushed, whether lent out or not; its count is what RefreshPoolSize compares
  /// with preLoadedObjectCount.
  /// </summary>
  [SerializeField]
  private List<IPoolable<Type>> spritePool = new List<IPoolable<Type>>();
  private Dictionary<Type, IPoolable<Type>> spritePoolDict = new Dictionary<Type, IPoolable<Type>>();
  private List<IPoolable<Type>> activePool = new List<IPoolable<Type>>();
  private List<IPoolable<Type>> inActivePool = new List<IPoolable<Type>>();

  [SerializeField]
  protected int preLoadedObjectCount = 5;
  public int PreLoadedObjectCount
  {
    get { return preLoadedObjectCount; }

    set { preLoadedObjectCount = value; }
  }

  [SerializeField]
  protected string itemPrefabPath = string.Empty;
  protected abstract void DestroyItem(IPoolable<Type> item);

  protected virtual void PrepareItemForPool(UIText item)
  {
    // Ensure item is child of this Pool when the Pool is created
    item.Item.transform.SetParent(transform, true);
  }

  protected virtual bool PushNewItem()
  {
    if (itemPrefabPath == null || itemPrefabPath == string.Empty)
    {
      Debug.LogError("Cannot push item to Pool (" + name + ", " + GetType().ToString() + ") at path: " + itemPrefabPath);
      return false;
    }

    UnityEngine.Object loadedPrefab = Resources.Load(itemPrefabPath);
    if (loadedPrefab == null)
    {
      Debug.LogError("Cannot push item to Pool (" + name + ", " + GetType().ToString() + ") at path: " + itemPrefabPath);
      return false;
    }

    // The component found must itself implement IPoolable<Type>; otherwise the cast gives null and
    // the push is reported as an error.
    IPoolable<Type> newItem = Instantiate(loadedPrefab as GameObject).GetComponent<Type>() as IPoolable<Type>;

    if (newItem != null && Push(newItem))
    {
      // Passing false to SetParent keeps the prefab's local values under the pool, and OnReturn
      // puts the new item in the same state as a returned one.
      newItem.Item.transform.SetParent(transform, false);
      newItem.OnReturn();
      return true;
    }
    else
    {
      Debug.LogError("Push Error in Pool (" + name + ", " + GetType().ToString() + ")");
      return false;
    }
  }

  public void SetPrefabPath(string newPath)
  {
    this.itemPrefabPath = newPath;
    RefreshPoolSize();
  }

  protected void Start()
  {
    RefreshPoolSize();
  }

  protected bool Push(IPoolable<Type> pushMe)
  {
    if (pushMe == null)
    {
      return false;
    }

    spritePool.Add(pushMe);
    // Keyed by the item's component so ReturnItem can find it; Dictionary.Add throws if the same
    // component is pushed twice.
    spritePoolDict.Add(pushMe.Item, pushMe);
    inActivePool.Add(pushMe);

    return true;
  }

  protected void RefreshPoolSize()
  {
    // The loop stops at the target count or on the first failed push, so a bad prefab path ends
    // it. Example: a target of 5 with 2 items pushes 3 more.
    while (spritePool.Count < preLoadedObjectCount && PushNewItem()) { }
  }

  private void Expand(int byCount)
  {
    // Example: preLoadedObjectCount 5 and byCount 1 give expandingTo 6, one push, and a target of
    // 6 for later refreshes.
    int expandingTo = preLoadedObjectCount + byCount;

    while (preLoadedObjectCount < expandingTo)
    {
      PushNewItem();
      ++preLoadedObjectCount;
    }
  }

  public virtual IPoolable<Type> GetItem(Transform parent, Vector2 localPosition, Vector3 localScale)
  {
    // if all active do not got through inactive
    if (inActivePool.Count == 0)
    {
      Expand(1);
    }

    IPoolable<Type> poolItem = inActivePool.GetFirstMember();
    // Reached when expansion could not add an item, for instance when the prefab path is empty or
    // the prefab fails to load.
    if (inActivePool.Count == 0)
    {
      Debug.LogError("Cannot remove From Pool (" + name + ", " + GetType().ToString());
    }
    inActivePool.RemoveAt(0);
    activePool.Add(poolItem);

    if (parent != null)
    {
      // SetParent with true keeps the item's world position while moving it under the new parent.
      Component component = poolItem.Item as Component;
      if (component != null)
        component.transform.SetParent(parent, true);
    }

    // Let the pool item know that it has been taken out from the pool.
    poolItem.OnGet();

    return poolItem;
  }

  public virtual void ReturnItem(Type pooledItem)
  {
    IPoolable<Type> retrievedItem = null;
    // Null and any component that was never pushed into this pool are ignored.
    if (pooledItem != null && (spritePoolDict.TryGetValue(pooledItem, out retrievedItem)))
    {
      activePool.Remove(retrievedItem);
      inActivePool.Add(retrievedItem);

      // Pool returned an item, let the poolable item know
      retrievedItem.OnReturn();
    }
  }

  /// <summary>
  /// DestroyItem is called for every pushed item, including items still lent out.
  /// </summary>
  public void Clear()
  {
    // It might be possible that some sprite is not returned to the pool
    activePool.Clear();
    inActivePool.Clear();

    for (int i = 0; i < spritePool.Count; ++i)
    {
      DestroyItem(spritePool[i]);
    }
    spritePool.Clear();
  }
}
