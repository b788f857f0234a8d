/*
 * Sets the particle emitter's shape radius once, to 20 times the parent's y scale, then removes
 * this script.
 */
using UnityEngine;

public class Suds_KXNH9 : MonoBehaviour
{
    void Start()
    {
        ParticleSystem.ShapeModule ParticleSystemSpawnShape = GetComponent<ParticleSystem>().shape;
        ParticleSystemSpawnShape.radius = transform.parent.localScale.y * 20f;

        // Removes only this component; the particle system keeps the new radius.
        Destroy(this);
    }
}
