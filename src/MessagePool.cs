/*
 * Pools UIText messages; preparing and returning an item both zero its local position and scale
 * and rewrite its RectTransform height, and destroyed items are removed at once.
 */
using UnityEngine;

public class MessagePool : Pool<UIText>
{
	public MessagePool() : base()
	{ 
		
	}

	protected override void PrepareItemForPool (UIText item)
	{
		base.PrepareItemForPool (item);

		item.Item.transform.localPosition = Vector3.zero;
		item.Item.transform.localScale = Vector3.zero;

		RectTransform _transform = item.Item.GetComponent<RectTransform>();
		Vector2 _size = _transform.sizeDelta;
		// Scale y was just set to zero, so the height becomes 150 here; a nonzero scale y would be
		// used as the height instead.
		_size.y = Mathf.Approximately(_transform.localScale.y, 0f) ? 150f : _transform.localScale.y;

		_transform.sizeDelta = _size;
	}

	protected override void DestroyItem(IPoolable<UIText> item)
	{
		if (item != null)
		{
			DestroyImmediate(item.Item.gameObject);
		}
	}

	public override IPoolable<UIText> GetItem(Transform parent, Vector2 localPosition, Vector3 localScale)
	{
		return base.GetItem(parent, localPosition, localScale);
	}
	
	public override void ReturnItem(UIText pooledItem)
	{
		base.ReturnItem(pooledItem);
		PrepareItemForPool(pooledItem);
	}
}
