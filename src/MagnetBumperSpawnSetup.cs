/*
 * Spawn settings for one bumper: its position, its size and its outward force multiplier.
 */
using UnityEngine;

public class MagnetBumperSpawnSetup
{
	public float OutwardForceMultiplier { get; set; } = 2;
	public float Size { get; set; } = 0.3f;
	public Vector3 Position { get; set; }
}
