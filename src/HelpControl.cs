/*
 * Makes the assigned rigidbody dynamic and applies one fixed impulse at a fixed point when the
 * scene starts.
 */
using UnityEngine;

public class HelpControl : MonoBehaviour
{
    public Rigidbody Shooter1;

    private void Start()
    {
        Shooter1.isKinematic = false;
        Shooter1.AddForceAtPosition(new Vector3(-0.589238f, 0f, 0.8079595f) * 0.2999999f, new Vector3(0.9718636f, 0.03132686f, -1.330514f), ForceMode.Impulse);
    }
}
