/*
 * Animates "_Progress" on the parent's material between 0 and 1 over ProgressDuration each time
 * the parent is clicked. Clicks are polled only while no ramp is running. Each click flips Compact
 * and stamps the start time; FixedUpdate ramps up when Compact is false and down when it is true,
 * then stops at the end.
 */
using UnityEngine;

public class GoldenTicket_8RIA7 : MonoBehaviour
{
    /// <summary>
    /// Expected to be above zero, since elapsed time is divided by it.
    /// </summary>
    public float ProgressDuration;
    private Material MaterialHelper;
    private bool Compact = true;
    private bool Running;
    private float ProgressStart;
    private int RaycastMaskHelper = 128;

    private void RaycastDetection()
    {
        // Only the button state is checked, so a held button starts a new toggle on the first step
        // after a ramp ends.
        if (Input.GetMouseButton(0) == true)
        {
            Ray RaycastTrail = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit RaycastHitPoint;

            Physics.Raycast(RaycastTrail, out RaycastHitPoint, 30f, RaycastMaskHelper);


            if (RaycastHitPoint.transform == transform.parent)
            {
                ProgressStart = Time.fixedTime;
                Compact = !Compact;
                Running = true;

            }
        }
    }

    void FixedUpdate()
    {
        if (Running == true)
        {
            // Example: with a duration of 2 and 0.5 s elapsed, ProgressData is 0.25.
            float ProgressData = Mathf.Clamp((Time.fixedTime - ProgressStart) / ProgressDuration, 0, 1);

            if (Compact == false)
            {
                MaterialHelper.SetFloat("_Progress", ProgressData);
            }
            else
            {
                MaterialHelper.SetFloat("_Progress", 1 - ProgressData);
            }

            // The clamp makes ProgressData reach exactly 1, so the equality test ends the ramp.
            if (ProgressData == 1)
            {
                Running = false;
            }
        }
        else
        {
            RaycastDetection();
        }
    }

    private void Start()
    {
        if (MaterialHelper == null)
        {
            MaterialHelper = transform.parent.GetComponent<MeshRenderer>().material;
        }

        // Sets the offset only when CurrencyWindow exists but has no MainMenuStartControl.
        if (Persist.CurrencyWindow != null && Persist.CurrencyWindow.MainMenuStartControl == null)
        {
            MaterialHelper.SetFloat("_TextureOffset", 1);
        }
    }
}
