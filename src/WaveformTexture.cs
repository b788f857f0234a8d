/*
 * Draws the audio source's spectrum as a bar graph into a 64 by 64 texture bound to a material.
 * Start creates the texture and binds it to _WaveTexture. FixedUpdate redraws it once enough time
 * has built up, and the disable handler unbinds it.
 */
using UnityEngine;

public class WaveformTexture : MonoBehaviour
{
    public Material WaveformMaterial;
    public AudioSource AudioHelp;
    Texture2D WaveformTextureHolder;
    float[] SampleData;
    readonly int Length = 64;
    float ConvertedCoefficient;
    Color ColorHelper;
    readonly float Step = 0.016f;
    float TimeHolder;
    bool Running;
    public float Amplify;
    void Start()
    {
        WaveformTextureHolder = new Texture2D(Length, Length, TextureFormat.RGBAHalf, false);
        WaveformMaterial.SetTexture("_WaveTexture", WaveformTextureHolder);
        SampleData = new float[Length];
        Running = true;
    }

    void FixedUpdate()
    {
        if (Running)
        {
            // Inside FixedUpdate this is the fixed timestep, so if that step is at least Step,
            // every call redraws.
            TimeHolder += Time.deltaTime;
            if (TimeHolder >= Step)
            {
                // This fills all 64 bins from channel 0, and Unity requires a power-of-two array
                // length from 64 to 8192.
                AudioHelp.GetSpectrumData(SampleData, 0, FFTWindow.Hamming);
                for (int i = 0; i < Length; i++)
                {
                    ConvertedCoefficient = SampleData[i];
                    for (int y = 0; y < Length; y++)
                    {
                        // Column i is white from row 0 up to its bin value times 64. A value of
                        // 0.05 gives 3.2, so rows 0 to 3 are white, and row 0 stays white even at
                        // zero.
                        if (y <= ConvertedCoefficient * Length)
                        {
                            ColorHelper = Color.white;
                        }
                        else
                        {
                            ColorHelper = Color.black;
                        }
                        WaveformTextureHolder.SetPixel(i, y, ColorHelper);
                    }
                }
                // Apply uploads the pixel edits, and without it the material keeps showing the old
                // texture.
                WaveformTextureHolder.Apply();
                // Resetting to zero rather than subtracting Step drops any leftover time.
                TimeHolder = 0f;
            }
        }
    }
    void OnEnable()
    {
        // Puts back the texture that OnDisable cleared; on the first enable Start sets it after.
        WaveformMaterial.SetTexture("_WaveTexture", WaveformTextureHolder);
    }
    void OnDisable()
    {
        WaveformMaterial.SetTexture("_WaveTexture", null);
        // This also clears _WaveTextureOld, which this class never sets.
        WaveformMaterial.SetTexture("_WaveTextureOld", null);
    }
    void OnDestroy()
    {
        // The texture made in Start is not freed with the component.
        Destroy(WaveformTextureHolder);
    }
}
