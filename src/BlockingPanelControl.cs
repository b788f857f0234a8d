using UnityEngine;
using UnityEngine.UI;

public class BlockingPanelControl : MonoBehaviour
{
    public RawImage Helper;
    public Camera Pomognini;


    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Renders the camera into its targetTexture and copies the pixels into a new Texture2D. The
    /// camera must have a targetTexture.
    /// </summary>
    Texture2D RTImage(Camera camera) // Create image from input camera.
    {
        // The Render Texture in RenderTexture.active is the one
        // that will be read by ReadPixels.
        var currentRT = RenderTexture.active;
        RenderTexture.active = camera.targetTexture;

        // Render the camera's view.
        camera.Render();

        // Make a new texture and read the active Render Texture into it.
        Texture2D image = new Texture2D(camera.targetTexture.width, camera.targetTexture.height);
        image.ReadPixels(new Rect(0, 0, camera.targetTexture.width, camera.targetTexture.height), 0, 0);
        image.Apply();

        // Replace the original active Render Texture.
        RenderTexture.active = currentRT;
        return image;
    }
}
