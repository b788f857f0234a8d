/*
 * Pairs a marble name with a flag marking whether it has been visited.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class MagnetMarbleComparisonHelper
{
    public string MarbleName { get; set; }
    public bool Visited { get; set; }
}
