/*
 * Scales a bumper uniformly and, on each collision, gives the other rigidbody a horizontal impulse
 * away from the bumper's center.
 */
using UnityEngine;

public class MagnetBumper : MonoBehaviour
{
    float OutwardForceMultiplier;
    public void InitiateBumper(float SizeInput, float OutwardForceMultiplierInput)
    {
        transform.localScale = new Vector3(SizeInput, SizeInput, SizeInput);
        OutwardForceMultiplier = OutwardForceMultiplierInput;
    }
    void OnCollisionEnter(Collision CollisionObject)
    {
        Vector3 ThrowDirection = (CollisionObject.GetContact(0).point - transform.position).normalized;
        // Y is zeroed after normalizing, so steep contacts get a weaker push.
        ThrowDirection.y = 0;
        CollisionObject.rigidbody.AddForce(ThrowDirection * OutwardForceMultiplier / 15, ForceMode.Impulse);
    }
}
