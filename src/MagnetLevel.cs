/*
 * Describes one level by its ID, index, pack and scenario, its starting shooter count, the score
 * threshold and lists of marble, bumper and zone spawn setups.
 */
using System.Collections.Generic;
using UnityEngine;


public class MagnetLevel
{
	public string LevelId { get; set; }
	public int LevelIndex { get; set; }
	public string LevelPack { get; set; }
	public string Scenario { get; set; }
	public int StartingShooters { get; set; }
	public int MaximumScoreAt { get; set; }
	/// <summary>
	/// Defaults to -1, which is below any zero or positive result.
	/// </summary>
	public int ClearedBestResult { get; set; } = -1;
	public List<MagnetMarbleSpawnSetup> MarblesSpawnSetups { get; set; }
	public List<MagnetBumperSpawnSetup> BumpersSpawnSetups { get; set; }
	public List<MagnetModificationZoneSpawnSetup> ModificationZonesSpawnSetups { get; set; }
}
