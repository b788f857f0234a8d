/*
 * Groups a list of levels under a pack ID and name with an integer requirement.
 */
using System.Collections.Generic;


public class MagnetPack
{
	public string PackID { get; set; }
	public string PackName { get; set; }
	public int PackRequirement { get; set; }
	public List<MagnetLevel> PackLevels { get; set; }
}
