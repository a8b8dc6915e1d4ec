/*
 * Sizes a BoxCollider2D, found on this object or a child or else added here, to the
 * RectTransform's sizeDelta, on Start or when Set is called.
 */
using UnityEngine;

public class SetColliderToRectTransform : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		Set();
	}
	
	public void Set()
	{
		RectTransform rTrans = GetComponent<RectTransform>();
		if (rTrans == null)
		{
			rTrans = gameObject.AddComponent<RectTransform>();
		}
		BoxCollider2D col = GetComponentInChildren<BoxCollider2D>();
		if (col == null)
		{
			col = gameObject.AddComponent<BoxCollider2D>();
		}
		// The collider's local position is saved here and restored after the resize.
		Vector2 tempPos = col.transform.localPosition;
		col.transform.localPosition = Vector2.zero;
		Vector2 size = Vector2.zero;
		size.x = rTrans.sizeDelta.x;
		size.y = rTrans.sizeDelta.y;
		col.size = size;
		col.transform.localPosition = tempPos;
	}
}
