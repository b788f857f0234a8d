/*
 * Forwards every frame's Update to the shared optimizer's repeater method.
 */
using UnityEngine;

public class GraphicsOptimizationDataCollector : MonoBehaviour
{
    private void Update()
    {
        Persist.GraphicsOptimizationInput.GraphicsOptimizationRepeater();
    }
}
