/*
 * Holds one arcade rank row parsed from a tab-separated levels file, with every value defaulting
 * to zero.
 */
using System;


public class ArcadeLevel
{
	public int Index { get; set; } = 0;
	public int ProgressCount { get; set; } = 0;
	public int Marbles { get; set; } = 0;
	public int Seconds { get; set; } = 0;
	public int WinBonus { get; set; } = 0;
	public float TimeBonus { get; set; } = 0;
}
