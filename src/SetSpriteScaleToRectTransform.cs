/*
 * Ensures a RectTransform exists, adding one if needed, then reads its sizeDelta into a local
 * vector with width and height swapped.
 */
using UnityEngine;

public class SetSpriteScaleToRectTransform : MonoBehaviour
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
		Vector2 size = Vector2.zero;
		size.x = rTrans.sizeDelta.y;
		size.y = rTrans.sizeDelta.x;
	}
}
