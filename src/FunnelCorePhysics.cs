/*
 * Ball-facing physics for a funnel core. The radius and angle properties forward to the core when
 * it is a FunnelCore, and read 0 and ignore writes otherwise. Each enable sizes the circle
 * collider to the inner radius, copies the z rotation of LeadingTransform and has the core set its
 * attachment physics. A collision with a tagged object hands its Ball to the ball's funnel, or
 * explodes the ball when it has no funnel.
 */
using UnityEngine;

public class FunnelCorePhysics : CorePhysics {
    /// <summary>
    /// Placeholder for generating inner circle
    /// </summary>
    [SerializeField]
    private CircleCollider2D circleCollider;

    /// <summary>
    /// object name tag for collisions registration as launched ball
    /// </summary>
    [SerializeField]
    private string collisionObjectNameTag = "Ball";

    public FunnelCore FunnelCore {
        // The as cast gives null when the base core is another type, and every member below checks
        // for that.
        get { return core as FunnelCore; } }

    public float InnerRadius {
        get { return (FunnelCore != null ? 
            FunnelCore.InnerRadius
            : 0f); }
        set {
            if (FunnelCore != null) {
                FunnelCore.InnerRadius = value;
            }
        }
    }
    public float OuterRadius {
        get { return (FunnelCore != null ? 
            FunnelCore.OuterRadius
           : 0f); }
        set {
            if (FunnelCore != null) {
                FunnelCore.OuterRadius = value;
            }
        }
    }
    [SerializeField]
    public float AngleOpening { 
        get { return (FunnelCore != null ? 
            FunnelCore.AttachmentAngleSize
            : 0f); }
    }

    void Awake() {
        if (circleCollider == null) {
            circleCollider = GetComponent<CircleCollider2D>();
        }
    }

    void OnEnable() {
        if (circleCollider != null) {
            // Without a FunnelCore, this sets the radius to 0.
            circleCollider.radius = InnerRadius;
        }

        float angle = 0;
        Vector3 axis = Vector3.forward;
        LeadingTransform.localRotation.ToAngleAxis(out angle, out axis);
        // ToAngleAxis returns an unsigned angle in degrees, and multiplying by axis.z gives it a
        // sign. A -30 degree z rotation comes back as 30 about (0,0,-1), which gives -30.
        r = angle * axis.z;
        // Set rather than added, so every re-enable leaves this object at the same angle.
        transform.localRotation = Quaternion.Euler(0, 0, r);

        if (FunnelCore != null) {
            FunnelCore.SetAttachmentPhysics();
        }
    }

    public override void Set(bool setAs) {
        base.Set(setAs);
    }

    protected override void Update() {
        base.Update();
    }

    private void OnCollisionEnter2D(Collision2D coll) {
        if (coll.gameObject.tag == collisionObjectNameTag) {
            var ball = coll.gameObject.GetComponent<Ball>();
            if(FunnelCore != null) {
                FunnelCore.SetAllFunnelTriggersExcept(-1, false);
            }
            if (ball != null) {
                if (ball.Funnel != null) {
                    ball.Funnel.AddBall(ball);
                }
                else {
                    ball.Explode(true);
                }
            }
        }
    }
}
