/*
 * Spawn entry for one zone: its position, a range that defaults to 0.5 and a coefficient that
 * defaults to -1.
 */
using UnityEngine;

public class MagnetModificationZoneSpawnSetup
{
	public float ModificationCoefficient { get; set; } = -1;
	public float ModificationZoneRange { get; set; } = 0.5f;
	public Vector3 Position { get; set; }
}
