/*
 * Records a track index, how far the track has played and whether it loops.
 */
using UnityEngine;

public class MusicTrack
{
    public int TrackIndex { get; set; }
    public float Progress { get; set; }
    public bool Looped { get; set; }
}
