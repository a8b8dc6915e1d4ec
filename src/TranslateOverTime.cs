/*
 * Moves the object in local space by each frame's delta, passed first through
 * HelperMethods.FixInf.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Holoville.HOTween;

public class TranslateOverTime : TransformOverTime
{
	protected override void ApplyTransform(Vector3 transf)
	{
		base.ApplyTransform(transf);
		
		HelperMethods.FixInf(ref transf);
		
		transform.Translate(transf);
	}
}
