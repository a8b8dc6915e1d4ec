/*
 * Once the FixedJoint2D is gone, frees the Rigidbody2D constraints and removes this component.
 */
using UnityEngine;

public class FixJoint2D : MonoBehaviour {

  void FixedUpdate () {
    if (!GetComponent<FixedJoint2D>())
    {
      GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
      Destroy(this);
    }
  }
}
