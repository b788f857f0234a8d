/*
 * Draws the audio listener's spectrum into a 4096 by 1 grayscale texture that is bound to
 * "_WaveTexture" on the parent's material. On each physics step GenerateSamples fills Samples and
 * flattens every ChopStep-wide block to its peak. FixedUpdate then mirrors the lower half of the
 * bins outward from the texture's center and uploads the result.
 */
using UnityEngine;

public class AudioSpectrumTextureGenerator_E18TN : MonoBehaviour
{
    private int SampleLength = 4096;
    private float[] Samples;
    private Texture2D AudioSpectrumTexture;

    /// <summary>
    /// SampleLength / ChopStep uses integer division, so if ChopStep does not divide 4096, the
    /// trailing bins keep their raw values.
    /// </summary>
    public int ChopStep = 128;
    private Material E18TN_Material;

    void Awake()
    {
        Samples = new float[SampleLength];
        AudioSpectrumTexture = new Texture2D(SampleLength, 1, TextureFormat.RGBA32, false);
        E18TN_Material = transform.parent.GetComponent<MeshRenderer>().material;
        E18TN_Material.SetTexture("_WaveTexture", AudioSpectrumTexture);
    }

    void FixedUpdate()
    {
        GenerateSamples();

        float SampleMultiplied;

        // Bin i is written to pixels 2048+i and 2047-i. For example, bin 0 fills the two center
        // pixels and bin 2047 fills both edges.
        for (int i = 0; i < SampleLength / 2; i++)
        {
            // Weighting by the bin index lifts higher bins. The value is then scaled by ten and
            // capped at .9, and bins 0 to 64 are forced to full white.
            SampleMultiplied = Samples[i] * Samples[i] * i;
            SampleMultiplied *= 10;
            if (SampleMultiplied > .9f) { SampleMultiplied = .9f; }
            if (i <= 64) { SampleMultiplied = 1f; }
            Color SampleColor = new Color(SampleMultiplied, SampleMultiplied, SampleMultiplied);
            AudioSpectrumTexture.SetPixel(SampleLength / 2 + i, 0, SampleColor);
            AudioSpectrumTexture.SetPixel(SampleLength / 2 - 1 - i, 0, SampleColor);
        }

        // Sends the SetPixel changes to the GPU; without this the shader keeps the old image.
        AudioSpectrumTexture.Apply();
    }

    void OnDestroy()
    {
        // The texture made in Awake is not freed with the object.
        Destroy(AudioSpectrumTexture);
    }

    private void GenerateSamples()
    {
        int SampleArrayLength = SampleLength / ChopStep;
        
        float SampleArrayMax = 0;

        AudioListener.GetSpectrumData(Samples, 0, FFTWindow.Rectangular);

        for (int i = 0; i < SampleArrayLength; i++)
        {
            SampleArrayMax = 0;
            for (int k = 0; k < ChopStep; k++)
            {
                if (Samples[i * ChopStep + k] > SampleArrayMax)
                {
                    SampleArrayMax = Samples[i * ChopStep + k];
                }
            }

            for (int k = 0; k < ChopStep; k++)
            {
                Samples[i * ChopStep + k] = SampleArrayMax;
            }
        }
    }
}
