/*
 * Pools SpriteRenderer items built from a prefab path; new and returned items are parented under
 * this pool, and returned ones are reset to zero position and unit scale.
 */
using UnityEngine;

public class SpritePool : Pool<SpriteRenderer>{
	
	public SpritePool() : base()
	{ 
		
	}

	public override IPoolable<SpriteRenderer> GetItem(Transform parent, Vector2 localPosition, Vector3 localScale)
	{
		return base.GetItem(parent, localPosition, localScale);
	}

	/// <summary>
	/// Adds one item built from itemPrefabPath and reports success; a null or empty path adds
	/// nothing.
	/// </summary>
	protected override bool PushNewItem()
	{
		if (itemPrefabPath == null || itemPrefabPath == string.Empty)
		{
			return false;
		}

		PoolComponent<SpriteRenderer> _pushme = new PoolComponent<SpriteRenderer>(itemPrefabPath);
		if (_pushme != null && Push(_pushme))
		{
			// Parenting happens only after Push accepts the item.
			_pushme.Item.transform.SetParent(transform);
			return true;
		}
		
		return false;
	}
	
	public override void ReturnItem(SpriteRenderer pooledItem)
	{
		base.ReturnItem(pooledItem);
		
		pooledItem.transform.SetParent(transform);
		
		pooledItem.transform.localPosition = Vector3.zero;
		pooledItem.transform.localScale = Vector3.one;
	}
	
	protected override void DestroyItem(IPoolable<SpriteRenderer> item)
	{
		if (item != null)
		{
			DestroyImmediate((item as PoolComponent<SpriteRenderer>).Item.gameObject);
		}
	}
}
