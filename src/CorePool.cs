/*
 * Pools AttachCore items the same way: returned items go back under this pool's transform with
 * reset position and scale, and destroyed items' game objects are removed at once.
 */
using UnityEngine;

public class CorePool :  Pool<AttachCore>{
	
	public CorePool() : base()
	{ 
	
	}
	
	public override IPoolable<AttachCore> GetItem(Transform parent, Vector2 localPosition, Vector3 localScale)
	{
		return base.GetItem(parent, localPosition, localScale);
	}
	
	public override void ReturnItem(AttachCore pooledItem)
	{
		base.ReturnItem(pooledItem);
		
		pooledItem.transform.SetParent(transform);
		
		pooledItem.transform.localPosition = Vector3.zero;
		pooledItem.transform.localScale = Vector3.one;
	}
	
	protected override void DestroyItem(IPoolable<AttachCore> item)
	{
		if (item != null)
		{
			DestroyImmediate(item.Item.gameObject);
		}
	}
}
