using UnityEngine;

/// <summary>
/// Fits a RectTransform to the screen in one of three ways: a camera, a world-space object without
/// a CanvasRenderer, or a UI element.
/// </summary>
public class SetRectTransformToScreenSize : MonoBehaviour
{
	RectTransform rectTransform;

	[SerializeField]
	private bool initManually = false;

	public bool InitManually
	{
		get { return initManually; }
		set { initManually = value; }
	}

	// Use this for initialization
	void Start()
	{
		// With initManually set, Set must be called by other code.
		if (!initManually)
		{
			Set();
		}
	}

	/// <summary>
	/// Set must have run first; before that rectTransform is null.
	/// </summary>
	public Vector2 Size
	{
		get { return rectTransform.rect.size; }
	}
	
	public void Set()
	{
		// just stop in case something tries to do this while inactive
		if (!gameObject.activeSelf || !enabled)
			return;

		rectTransform = GetComponent<RectTransform>();
		if (rectTransform == null)
		{
			rectTransform = gameObject.AddComponent<RectTransform>();
		}

		// Camera case: the rect is sized in world units from the main camera's orthographic height
		// and the screen aspect.
		if (GetComponent<Camera>() != null)
		{
			Vector2 ortho;
			ortho.x = Screen.width;
			ortho.y = Screen.height;
			// For example, 1920x1080 gives a ratio of about 1.778. With orthographicSize 5 the
			// height is 10, so the landscape branch gives about 17.778 by 10.
			float ratio = ortho.x / ortho.y;
			Vector3 pos = Camera.main.transform.localPosition;
			float camDist = pos.z;
			float height = Camera.main.orthographicSize * 2.0f;

			// The orthographic size is half the view's height on either orientation
			if (ortho.x > ortho.y)
			{
				ortho.y = height;
				ortho.x = height*ratio;
			}
			else
			{
				ortho.y = height;
				ortho.x = height*ratio;
			}

			// The anchors are centred and the rect is placed at the camera's z distance.
			rectTransform.anchorMax = rectTransform.anchorMin = Vector2.one * 0.5f;
			Vector3 tempPos = Vector3.zero;
			tempPos.z = camDist;
			rectTransform.localPosition = tempPos;
			rectTransform.sizeDelta = ortho;
		}
		else if (GetComponent<CanvasRenderer>() == null)
		{
			Vector3 cornerPosition;
			// Finds the world point under the screen's bottom-left pixel, then doubles its
			// distance from the origin on each axis.
			if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, Vector2.zero, Camera.main, out cornerPosition))
			{
				Vector2 size;
				// For example, a corner at (-4, -3) gives a size of (8, 6). This assumes the rect
				// is centred on its local origin.
				size.x = (cornerPosition.x < 0 ? cornerPosition.x * -1f : cornerPosition.x) * 2f;
				size.y = (cornerPosition.y < 0 ? cornerPosition.y * -1f : cornerPosition.y) * 2f;
				// sizeDelta is left unchanged if the screen point does not hit the rect's plane.
				rectTransform.sizeDelta = size;
				rectTransform.localPosition = Vector3.zero;
			}
		}
		else
		{
			// UI case: the size is in screen pixels.
			Vector2 ortho;
			ortho.x = Screen.width;
			ortho.y = Screen.height;
			rectTransform.anchorMax = rectTransform.anchorMin = Vector2.one *2.0f;
			rectTransform.localPosition = Vector3.zero;
			rectTransform.sizeDelta = ortho;
		}
	}

	void Update()
	{
	}
}
