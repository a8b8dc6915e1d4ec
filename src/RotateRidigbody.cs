using UnityEngine;

/// <summary>
/// For testing our Transform to Phsique
/// </summary>
public class RotateRidigbody : TransformRigidbody2D
{
    // So we cannot use rigidbody from custom game object/script
    // We have to use it from tfm scripts... Diss us!
    private Rigidbody2D Rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

    private float ang = 0f;

    public override void ApplyTransform(Vector3 transf)
    {
        base.ApplyTransform(transf);

        if (Rigidbody2D != null)
        {
            // Kinematic bodies are skipped. The angle starts at 0 and grows one degree per call.
            if (!Rigidbody2D.isKinematic)
                Rigidbody2D.MoveRotation(ang++);
        }
    }


}
