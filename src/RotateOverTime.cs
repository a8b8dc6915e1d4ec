/*
 * Rotates the object by each frame's delta from the base class and can snap world rotation to
 * identity on enable or disable.
 */
using UnityEngine;

public class RotateOverTime : TransformOverTime
{
	protected override void OnEnable()
	{
		base.OnEnable();
		if (resetOnEnable)
			transform.rotation = Quaternion.identity;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (resetOnDisable)
			transform.rotation = Quaternion.identity;
	}
	
	protected override void ApplyTransform(Vector3 transf)
	{
		base.ApplyTransform(transf);
		transform.Rotate(transf);
	}
}
