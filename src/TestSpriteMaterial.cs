using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Test scene for two UI images that can be shown and hidden, with diagnostics written to a text
/// element.
/// </summary>
public class TestSpriteMaterial : MonoBehaviour
{
    public Image Image1;
    public Image Image2;
    public Text DiagnosticsDisplay;
    private void Start()
    {
        // This runs before the two lines that hand the persistent graphics component this scene's
        // text and start its display.
        SharedFunctions.GeneratePersistentComponents(null);
        Persist.GraphicsOptimizationInput.FPS = DiagnosticsDisplay;
        Persist.GraphicsOptimizationInput.StartDiagnosticsDataDisplay();
    }
    public void ToggleImage1()
    {
        if (Image1.enabled)
        {
            Image1.enabled = false;
        }
        else
        {
            Image1.enabled = true;
        }
    }
    public void ToggleImage2()
    {
        if (Image2.enabled)
        {
            Image2.enabled = false;
        }
        else
        {
            Image2.enabled = true;
        }
    }
}
