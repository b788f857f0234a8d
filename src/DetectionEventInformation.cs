/*
 * Pairs a detected game object with the identifier string of the detector that saw it.
 */
using UnityEngine;
using UnityEngine.Events;

public class DetectionEventInformation
{
    public GameObject DetectedGameObject { get; set; }
    public string DetectorIdentifier { get; set; }
}
