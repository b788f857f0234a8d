/*
 * Carries one collision's magnitude, the two colliders involved and a flag marking it handled.
 */
using UnityEngine;

public class CollisionInformation
{
    public float CollisionMagnitude { get; set; }
    public Collider Object1Collider;
    public Collider Object2Collider;
    public bool CollisionHandled { get; set; }
}
