/*
 * Advances the physics simulation by a fixed 0.02 seconds on every fixed update.
 */
using UnityEngine;

public class LoadingTutorialPhysicsUpdate : MonoBehaviour
{
    void FixedUpdate()
    {
        Physics.Simulate(0.02f);
    }
}
