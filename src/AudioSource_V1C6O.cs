/*
 * Runs a looping time value on the parent mesh's material and lets a click on the parent ease that
 * value to the nearest multiple of PI over PaceModifier, switching the helper audio source on or
 * off when the ease ends. Awake takes the parent renderer's own material, finds the id of
 * "_HelperTime", starts the clock, and enables the audio if the parent is inside the main menu
 * camera's view. Each physics step FixedUpdate either advances TimeHolder or runs the ease, writes
 * TimeHolder times PaceModifier to the shader, and then polls the mouse. StartRetract sets the
 * start, target and countdown that FixedUpdate then consumes.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioSource_V1C6O : MonoBehaviour
{
    public AudioSource HelperAudioSource;
    private Material MaterialHelper;
    /// <summary>
    /// Stays at its default of zero if the shader has no "_HelperTime" property.
    /// </summary>
    private int ShaderPropertyId;
    /// <summary>
    /// Gates all shader writes in FixedUpdate and is set only in Awake.
    /// </summary>
    private bool StartSnoring;

    public float RetractDuration = 0.25f;
    private bool Retract;
    /// <summary>
    /// Counts down from RetractDuration to zero while an ease runs.
    /// </summary>
    private float RetractDurationHolder;
    private float StartValue;
    private float TargetValue;

    public float PaceModifier = 1f;
    /// <summary>
    /// Shader time before PaceModifier is applied; StartRetract reads it to pick the ease target.
    /// </summary>
    private float TimeHolder;

    void Awake()
    {
        if (MaterialHelper == null)
        {
            // Needs a MeshRenderer on the parent. Reading .material gives this renderer its own
            // copy, so writes here do not reach other objects that share the asset.
            MaterialHelper = transform.parent.GetComponent<MeshRenderer>().material;

            for (int i = 0; i < MaterialHelper.shader.GetPropertyCount(); i++)
            {
                // If several names matched, the last one would win; the loop does not stop early.
                if (MaterialHelper.shader.GetPropertyName(i) == "_HelperTime")
                {
                    ShaderPropertyId = MaterialHelper.shader.GetPropertyNameId(i);
                    
                }
            }

            TimeHolder = 0f;
            StartSnoring = true;

            if (Persist.CurrencyWindow.MainMenuStartControl != null)
            {
                Vector3 parentViewportPos = Persist.CurrencyWindow.MainMenuStartControl.MainMenuCamera.WorldToViewportPoint(transform.parent.position);

                // The view spans 0 to 1 on x and y, in front of the camera (z above zero).
                if (parentViewportPos.x >= 0 && parentViewportPos.x <= 1 && parentViewportPos.y >= 0 && parentViewportPos.y <= 1 && parentViewportPos.z > 0)
                {

                    ToggleSnoring(true);
                }
            }
            
            
        }
        
        
    }

    void FixedUpdate()
    {
        
        

        if (StartSnoring == true)
        {
            if(Retract == true)
            {
                // Inside FixedUpdate, Time.deltaTime returns the fixed step.
                RetractDurationHolder -= Time.deltaTime;
                // Clamping lands the countdown on exactly zero, which the equality check below
                // relies on.
                RetractDurationHolder = Mathf.Clamp(RetractDurationHolder, 0, RetractDuration);
                // Eases from StartValue to TargetValue as RetractDurationHolder counts down from
                // RetractDuration to zero, so the last step lands on TargetValue.
                TimeHolder = Mathf.Lerp(StartValue, TargetValue, 1 - RetractDurationHolder / RetractDuration);


                // Each finished ease flips the audio, so successive clicks turn it off and on in
                // turn.
                if (RetractDurationHolder == 0)
                {
                    if (HelperAudioSource.enabled == true)
                    {
                        HelperAudioSource.enabled = false;
                    }
                    else
                    {
                        HelperAudioSource.enabled = true;
                    }
                    
                    Retract = false;
                }
            }
            else
            {
                TimeHolder += Time.deltaTime;
            }

            MaterialHelper.SetFloat(ShaderPropertyId, TimeHolder * PaceModifier);
        }


        RaycastDetection();
        
    }

    /// <summary>
    /// Layer mask for the raycast; only colliders on the layers whose bits are set can be hit.
    /// </summary>
    private int RaycastMaskHelper = 128;
    private bool MouseHeld;

    private void RaycastDetection()
    {
        // Clicks are ignored while a retract is running, and only a new press starts one, so a
        // held button cannot restart it.
        if (Input.GetMouseButton(0) == true && Retract == false && MouseHeld == false)
        {
            Ray RaycastTrail = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit RaycastHitPoint;

            // On a miss RaycastHitPoint.transform is null, so the comparison below fails.
            Physics.Raycast(RaycastTrail, out RaycastHitPoint, 30f, RaycastMaskHelper);


            if (RaycastHitPoint.transform == transform.parent)
            {
                StartRetract();
            }
        }
        // Stored after the check so the next step can tell a new press from a held button.
        MouseHeld = Input.GetMouseButton(0);
    }

    private void StartRetract()
    {
        // Phase of TimeHolder within one period of PI/PaceModifier, scaled to [0, PI). Example
        // with PaceModifier 1 and TimeHolder 4.0: 4/PI is 1.273, its fractional part is 0.273, and
        // SnoringMod is 0.858.
        float SnoringMod = (TimeHolder / (Mathf.PI / PaceModifier) - Mathf.FloorToInt(TimeHolder / (Mathf.PI / PaceModifier))) * Mathf.PI;
        RetractDurationHolder = RetractDuration;
        Retract = true;
        StartValue = TimeHolder;
        
        // Goes to whichever period boundary is nearer. In the example, 0.858 is below PI/2, so
        // TargetValue is 4.0 - 0.858 = 3.142, which is PI, and the shader value ends on a multiple
        // of PI.
        if (SnoringMod < Mathf.PI / 2)
        {
            TargetValue = TimeHolder - SnoringMod / PaceModifier;
        }
        else
        {
            TargetValue = TimeHolder + (Mathf.PI - SnoringMod) / PaceModifier;
        }
    }

    public void ToggleSnoring(bool Snore)
    {
        if (Snore == true)
        {
            HelperAudioSource.enabled = true;
            
        }
        else
        {
            HelperAudioSource.enabled = false;
        }

    }
}
