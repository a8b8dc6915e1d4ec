using UnityEngine;

/// <summary>
/// Holds only a serialized id; it is not a MonoBehaviour.
/// </summary>
class PowerUp
{
    [SerializeField]
    protected PowerUpID powerUpID;
}
