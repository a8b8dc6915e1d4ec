/*
 * Each frame, resets this object's world rotation to identity whenever its parent, defaulting to
 * transform.parent, reports hasChanged.
 */
using UnityEngine;

public class InvertParentRotation : MonoBehaviour
{

	[SerializeField]
	private Transform parent;

	void Start()
	{
		Init();
	}
	
	void Update()
	{
		Apply();
	}

	public void Init()
	{
		if (parent == null)
		{
			parent = transform.parent;
		}
		Apply();
	}

	public void Apply()
	{
		if (parent != null && parent.hasChanged)
			transform.rotation = Quaternion.identity;
	}
}
