/*
 * Spawn entry for one marble: a polarity flag and a position that defaults to (1, 1, 1).
 */
using UnityEngine;

[System.Serializable]
public class MagnetMarbleSpawnSetup
{
	public bool NegativePolarity { get; set; }
	public Vector3 Position = new Vector3(1,1,1);
}
