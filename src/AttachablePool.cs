/*
 * Pools Attachable items: returned items are moved back under this pool and reset, and destroyed
 * items have their game objects removed at once.
 */
using UnityEngine;

public class AttachablePool :  Pool<Attachable>{

	public AttachablePool() : base()
	{ 
		
	}

	public override IPoolable<Attachable> GetItem(Transform parent, Vector2 localPosition, Vector3 localScale)
	{
		return base.GetItem(parent, localPosition, localScale);
	}
	
	public override void ReturnItem(Attachable pooledItem)
	{
		base.ReturnItem(pooledItem);
		
		// Done after the base return, so the item rests under the pool at zero position and unit
		// scale.
		pooledItem.transform.SetParent(transform);
		
		pooledItem.transform.localPosition = Vector3.zero;
		pooledItem.transform.localScale = Vector3.one;
	}
	
	protected override void DestroyItem(IPoolable<Attachable> item)
	{
		if (item != null)
		{
			DestroyImmediate((item as PoolComponent<Attachable>).Item.gameObject);
		}
	}
}
