/*
 * Steps physics by hand when automatic simulation is off, scaling frame time by SimulationSpeed
 * and carrying leftover time between fixed-size Physics.Simulate steps.
 */
using UnityEngine;

public class PhysicsUpdate : MonoBehaviour
{
    public float SimulationSpeed = 1f;
    private float SimulationTimer;

    private void Update()
    {
        if (Physics.autoSimulation)
        {
            return;
        }

        SimulationTimer += Time.deltaTime * SimulationSpeed;

        while (SimulationTimer >= Time.fixedDeltaTime)
        {
            SimulationTimer -= Time.fixedDeltaTime;

            Physics.Simulate(Time.fixedDeltaTime);
        }
    }
}
