using UnityEngine;

/// <summary>
/// Pools the physics parts of attachments (funnel and blocker physics); the prefab's
/// AttachmentPhysics is its own IPoolable.
/// </summary>
public class AttachmentPhysicsPool : Pool<AttachmentPhysics> {

	public override void ReturnItem(AttachmentPhysics pooledItem)
	{
		base.ReturnItem(pooledItem);
		
		// Returned items are reparented under the pool and reset to the pool origin at unit scale.
		pooledItem.transform.SetParent(transform);
		
		pooledItem.transform.localPosition = Vector3.zero;
		pooledItem.transform.localScale = Vector3.one;
	}
	
	protected override void DestroyItem(IPoolable<AttachmentPhysics> item)
	{
		if (item != null)
		{
			DestroyImmediate(item.Item.gameObject);
		}
	}
}
