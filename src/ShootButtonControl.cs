/*
 * Drives a hold-to-charge shoot button. Pointer down (or a call with null data from keyboard
 * input) starts charging. FixedUpdate then raises CurrentCharge from 0 to 1 over FullCharge
 * seconds, holds it for Plateau seconds, and drains it back to 0 before repeating. With pointer
 * input, moving outside the button switches to setting the charge by distance into the halo.
 * Coming back inside cancels the charge without a shot. Pointer up resets the button, plays the
 * shot sound at a volume taken from the charge, and calls ShootAction. The halo material's _Radius
 * mirrors the charge throughout.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShootButtonControl : MonoBehaviour,IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Seconds to go from no charge to full charge.
    /// </summary>
    public float FullCharge;
    /// <summary>
    /// Seconds the charge is held before it drains.
    /// </summary>
    public float Plateau;
    public Image ButtonImage;
    /// <summary>
    /// [0] is the idle sprite and [1] the pressed sprite.
    /// </summary>
    public Sprite[] ButtonStates;
    public Material PowerHaloRingMaterial;
    public Image PowerHaloImage;

    /// <summary>
    /// Half the button width in screen pixels, after the canvas scale is applied.
    /// </summary>
    float ShootButtonHalfSize;
    float HaloHalfSize;
    /// <summary>
    /// Seconds into the current charge cycle; reset when the charge has drained to 0.
    /// </summary>
    float ChargingProgress;
    bool ChargingUpSoundBeingPlayed;
    bool ChargingDownSoundBeingPlayed;
    /// <summary>
    /// Set once the pointer has left the button during a charge, so AudioStop runs only once.
    /// </summary>
    bool StaticChargeInterrupted;

    public UnityAction ShootAction { get; set; }
    public float CurrentCharge { get; set; }
    public bool Charging { get; set; }
    public bool KeyboardCharge { get; set; }

    void Start ()
    {
        if (ButtonImage == null)
        {
            ButtonImage = GetComponent <Image> ();
        }
        ShootButtonHalfSize = ((ButtonImage.rectTransform.sizeDelta.x / 2) * Persist.PlaygroundCanvas.transform.localScale.x);
        HaloHalfSize = ((PowerHaloImage.rectTransform.sizeDelta.x / 2) * Persist.PlaygroundCanvas.transform.localScale.x);
        PowerHaloImage.material = PowerHaloRingMaterial;
    }

    public void OnPointerDown (PointerEventData eventData)
    {
        Charging = true;
        ChargingProgress = 0;
        ButtonImage.sprite = ButtonStates [1];
        PowerHaloImage.enabled = true;
        // Null event data marks a keyboard press, which skips the pointer-distance checks in
        // FixedUpdate.
        if (eventData == null)
        {
            KeyboardCharge = true;
        }
        else
        {
            KeyboardCharge = false;
        }
    }

    public void OnPointerUp (PointerEventData eventData)
    {
        if (Charging == true)
        {
            ResetButton (false);
            // For example, a charge of 0.5 plays at 0.5, a charge of 0.1 at 0.2, and a full charge
            // at 0.8.
            float VolumeScale = Mathf.Clamp ((CurrentCharge / FullCharge), 0.2f, 0.8f);
            Persist.Sound.AudioPlayOneShot (0, VolumeScale);
            ShootAction.Invoke ();
        }
    }

    public void OnDisable ()
    {
        // A charge still going has its charging sound stopped; otherwise AudioStop is skipped, so a
        // shot sound just played goes on.
        ResetButton (!Charging);
    }

    void FixedUpdate ()
    {
        bool ChargeAllowed = true;
        // Pointer distance from the button centre, in units of the half-width. The centre is taken
        // as the rect position moved right by the half-width, and 1 means the pointer is on the
        // edge.
        float CurrentMousePositionFromCenter = Vector3.Distance (Input.mousePosition, ButtonImage.rectTransform.position + new Vector3 (ShootButtonHalfSize, 0f, 0f)) / ShootButtonHalfSize;
        if (Charging == true)
        {
            if (KeyboardCharge == false)
            {
                if (CurrentMousePositionFromCenter >= 1)
                {
                    ChargeAllowed = false;
                    if (!StaticChargeInterrupted)
                    {
                        StaticChargeInterrupted = true;
                        Persist.Sound.AudioStop ();
                    }
                }
                else if (StaticChargeInterrupted == true)
                {
                    // Back inside after leaving: the charge is cancelled without a shot, and
                    // AudioStop is skipped because it already ran when the pointer left.
                    ResetButton (true);
                    return;
                }
            }
            if (ChargeAllowed == true)
            {
                // Inside FixedUpdate, Time.deltaTime returns the fixed step length.
                ChargingProgress += Time.deltaTime;
                if (ChargingProgress < FullCharge)
                {
                    if (ChargingUpSoundBeingPlayed == false)
                    {
                        Persist.Sound.AudioPlay (1);
                        ChargingUpSoundBeingPlayed = true;
                        ChargingDownSoundBeingPlayed = false;
                    }
                    // For example, with FullCharge 2, a progress of 1 s gives 0.5. During the
                    // plateau nothing is written, so the charge keeps the last ramp value.
                    CurrentCharge = Mathf.Clamp ((ChargingProgress / FullCharge), 0f, 1f);
                    UpdateRingSize ();
                }
                if (ChargingProgress > (FullCharge + Plateau))
                {
                    if (ChargingDownSoundBeingPlayed == false)
                    {
                        Persist.Sound.AudioPlay (2);
                        ChargingUpSoundBeingPlayed = false;
                        ChargingDownSoundBeingPlayed = true;
                    }
                    // For example, with FullCharge 2 and Plateau 1, a progress of 4 s gives (2 −
                    // 1) / 2 = 0.5, and 5 s gives 0.
                    CurrentCharge = Mathf.Clamp (((FullCharge - (ChargingProgress - FullCharge - Plateau)) / FullCharge), 0f, 1f);
                    UpdateRingSize ();
                    if (CurrentCharge == 0)
                    {
                        // Restarts the cycle; the up sound plays again because the down sound
                        // cleared its flag.
                        ChargingProgress = 0;
                    }
                }
            }
            else
            {
                // Maps the pointer position between the button edge and the halo edge to 0–1. For
                // example, with a button half-size of 50 px and a halo of 100 px, a pointer 75 px
                // out gives 0.5.
                CurrentMousePositionFromCenter = Mathf.Clamp (((CurrentMousePositionFromCenter * ShootButtonHalfSize) - ShootButtonHalfSize) / (HaloHalfSize - ShootButtonHalfSize), 0f, 1f);
                if (CurrentMousePositionFromCenter != CurrentCharge)
                {
                    CurrentCharge = CurrentMousePositionFromCenter;
                    UpdateRingSize ();
                }
            }
        }
    }

    public void ButtonVisibility (bool Visible)
    {
        gameObject.SetActive (Visible);
        PowerHaloImage.gameObject.SetActive (Visible);
    }

    void UpdateRingSize ()
    {
        // A charge of 0 gives 0.55 and a full charge gives 1.0.
        PowerHaloRingMaterial.SetFloat ("_Radius", ((CurrentCharge * (0.45f)) + 0.55f));
    }

    /// <summary>
    /// Clears the charge state and visuals; Exiting true skips stopping the audio.
    /// </summary>
    void ResetButton (bool Exiting)
    {
        Charging = false;
        PowerHaloRingMaterial.SetFloat ("_Radius", 0.55f);
        PowerHaloImage.enabled = false;
        StaticChargeInterrupted = false;
        ButtonImage.sprite = ButtonStates [0];
        ChargingUpSoundBeingPlayed = false;
        ChargingDownSoundBeingPlayed = false;
        if (Exiting == false)
        {
            Persist.Sound.AudioStop ();
        }
    }
}
