using UnityEngine;

public class FunnelEntrance : MonoBehaviour
{
    private Collider2D entranceCollider;


	// Use this for initialization
	void Start () 
    {
        entranceCollider = GetComponent<Collider2D>();
	}
	

	// Update is called once per frame
	void Update ()
    {
	
	}


    /// <summary>
    /// Start must have run first, or the collider is still null here.
    /// </summary>
    public void SetToReceiveCollisisons(bool on)
    {
        entranceCollider.enabled = on;
    }
}
