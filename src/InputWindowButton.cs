/*
 * Describes one input window button: its label, its click action, its color and whether pressing
 * it closes the window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class InputWindowButton
{
    public Color ButtonColor { get; set; } = new Color(0.7490196f, 0.9372549f, 0.0f, 1.0f);
    public string ButtonText { get; set; }
    public UnityEngine.Events.UnityAction ButtonAction { get; set; }
    public bool CloseInputWindow { get; set; }
}
