/*
 * Drives "FlashState" on the parent's first material through three timed phases in a loop, with a
 * linear ramp in each. The phases last 1, 2.5 and 1 seconds and run .4 to 1.1, hold at 1.1, then
 * 1.1 back to .4.
 */
using UnityEngine;

public class Flash_K759O : MonoBehaviour
{
    private Material ChaitenMaterial;
    private int ShaderPropertyKey;
    float[] FlashIntervals = new float[] { 1f, 2.5f, 1f };
    Vector2[] FlashIntervalsProperties = new Vector2[] { new Vector2(.4f, 1.1f), new Vector2(1.1f, 1.1f), new Vector2(1.1f, .4f) };
    private int FlashState;
    
    private float TimeHolder;

    void Start()
    {
        ChaitenMaterial = transform.parent.GetComponent<MeshRenderer>().materials[0];
        
        for(int i = 0; i < ChaitenMaterial.shader.GetPropertyCount(); i++)
        {
            if (ChaitenMaterial.shader.GetPropertyName(i) == "FlashState")
            {
               ShaderPropertyKey = ChaitenMaterial.shader.GetPropertyNameId(i);
            }
        }

        FlashState = 0;
        // The phase timer starts full and FixedUpdate counts it down.
        TimeHolder = FlashIntervals [FlashState];

    }

    void FixedUpdate()
    {
        TimeHolder -= Time.fixedDeltaTime;

        if (TimeHolder <= 0)
        {
            // Steps through phases 0, 1, 2 and back to 0. No value is written on the step where
            // the phase changes.
            FlashState = FlashState == 0 ? 1 :
                         FlashState == 1 ? 2 : 0;

            TimeHolder = FlashIntervals[FlashState];

            
        }
        else
        {
            // Progress runs from 0 to 1 as the timer drains. Example: in phase 0 with 0.5 s left
            // of 1 s, t is 0.5 and the value is 0.75.
            ChaitenMaterial.SetFloat(ShaderPropertyKey,Mathf.Lerp(FlashIntervalsProperties[FlashState].x, FlashIntervalsProperties[FlashState].y, 1 - TimeHolder / FlashIntervals[FlashState]));

        }

        
    }
}
