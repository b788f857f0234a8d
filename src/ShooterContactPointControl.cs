/*
 * Lets the player pick where to strike the shooter by moving the Target dot over the Holder
 * picture. A drag moves it within the picture's circle, and KeyboardAdjust nudges it with the
 * arrow keys. On touch devices, a mirrored picture and dot show during a drag, at the same offset
 * from their own centre. While dragging, the polarizing, wind-up and help buttons are hidden, and
 * they return on release. ShooterControl.GetContactPoint reads Target.anchoredPosition as the
 * strike offset.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShooterContactPointControl : MonoBehaviour,IPointerDownHandler, IPointerUpHandler
{
    public Image Holder;
    public RectTransform Target;
    public Image MirrorHolder;
    public RectTransform MirrorTarget;
    /// <summary>
    /// Scale from pointer movement to dot movement.
    /// </summary>
    public float ContactPointSelectorSensitivity;
    public bool ForceBackwardSpin;

    /// <summary>
    /// Set in OnEnable when the device reports touch support, and never cleared.
    /// </summary>
    bool TouchSupport;
    bool StartedDrag;

    void OnEnable ()
    {
        Target.anchoredPosition = Vector2.zero;
        Target.gameObject.SetActive (true);
        Holder.gameObject.SetActive (true);
        MirrorTarget.anchoredPosition = Vector2.zero;
        MirrorTarget.gameObject.SetActive (false);
        MirrorHolder.gameObject.SetActive (false);
        if (ForceBackwardSpin == true)
        {
            // Runs after the zero reset above, so this position replaces the centred one.
            Target.localPosition = new Vector3 (-100, -42.5f, 0);
            MirrorTarget.localPosition = new Vector3 (-100, -42.5f, 0);
        }
        if(Input.touchSupported)
        {
            TouchSupport = true;
        }
    }

    public void OnPointerDown (PointerEventData eventData)
    {
        StartedDrag = true;
        // The mirror appears only on touch devices; the polarizing button is hidden only there
        // too.
        if (TouchSupport == true)
        {
            MirrorTarget.gameObject.SetActive (true);
            MirrorHolder.gameObject.SetActive (true);
            if (Persist.MagnetGameplay != null)
            {
                Persist.MagnetGameplay.PolarizingButton.gameObject.SetActive (false);
            }
        }
        if (Persist.SpinGameplay != null)
        {
            Persist.SpinGameplay.WindUpButton.gameObject.SetActive (false);
            Persist.SpinGameplay.HelpNotificatorsButton.gameObject.SetActive (false);
        }
    }

    public void OnPointerUp (PointerEventData eventData)
    {
        // The mirror is hidden on release whether or not it was shown.
        StartedDrag = false;
        MirrorTarget.gameObject.SetActive (false);
        MirrorHolder.gameObject.SetActive (false);
        if (Persist.MagnetGameplay != null)
        {
            Persist.MagnetGameplay.PolarizingButton.gameObject.SetActive (true);
        }
        if (Persist.SpinGameplay != null)
        {
            Persist.SpinGameplay.WindUpButton.gameObject.SetActive (true);
            Persist.SpinGameplay.HelpNotificatorsButton.gameObject.SetActive (true);
        }
    }

    void OnDisable ()
    {
        Target.gameObject.SetActive (false);
        MirrorTarget.gameObject.SetActive (false);
        Holder.gameObject.SetActive (false);
        MirrorHolder.gameObject.SetActive (false);
    }

    void Update ()
    {
        if (StartedDrag == true)
        {
            // Holder centre in screen pixels: the rect's centre offset, scaled by the canvas,
            // added to its position.
            Vector2 CenterOfHolder = Holder.rectTransform.position + new Vector3 (Holder.rectTransform.rect.center.x, Holder.rectTransform.rect.center.y, 0) * Persist.PlaygroundCanvas.transform.localScale.x;
            Vector2 CenterOfMirror = MirrorHolder.transform.position + new Vector3 (MirrorHolder.rectTransform.rect.center.x, MirrorHolder.rectTransform.rect.center.y, 0) * Persist.PlaygroundCanvas.transform.localScale.x;
            // For example, at a sensitivity of 0.5, a pointer 80 px right of centre places the dot
            // 40 px right.
            Vector2 Difference = ContactPointSelectorSensitivity * ((Vector2)Input.mousePosition - CenterOfHolder);
            // The distance here is just the length of Difference; past the holder's scaled
            // half-height the dot stays where it last was.
            if (Vector2.Distance (CenterOfHolder, CenterOfHolder + Difference) <= ((Holder.rectTransform.rect.size.y * Persist.PlaygroundCanvas.transform.localScale.x) / 2))
            {
                Target.transform.position = CenterOfHolder + Difference;
                // The mirror dot gets the same offset, measured from the mirror's own centre.
                MirrorTarget.transform.position = CenterOfMirror + Difference;
            }
        }
    }

    /// <summary>
    /// Moves the dot one step along one axis per call, checking left, right, up and down in that
    /// order. The step is sensitivity × 0.3 × canvas scale, with no edge limit, and the mirror dot
    /// does not move.
    /// </summary>
    public void KeyboardAdjust (float KeyboardInputSensitivity)
    {
        if (Holder.enabled == false)
        {
            return;
        }
        if (Input.GetKey (KeyCode.LeftArrow))
        {
            Target.transform.position += new Vector3 ((KeyboardInputSensitivity * -0.3f * Persist.PlaygroundCanvas.transform.localScale.x), 0, 0);
        }
        else if (Input.GetKey (KeyCode.RightArrow))
        {
            Target.transform.position += new Vector3 ((KeyboardInputSensitivity * 0.3f * Persist.PlaygroundCanvas.transform.localScale.x), 0, 0);
        }
        else if (Input.GetKey (KeyCode.UpArrow))
        {
            Target.transform.position += new Vector3 (0, (KeyboardInputSensitivity * 0.3f * Persist.PlaygroundCanvas.transform.localScale.x), 0);
        }
        else if (Input.GetKey (KeyCode.DownArrow))
        {
            Target.transform.position += new Vector3 (0, (KeyboardInputSensitivity * -0.3f * Persist.PlaygroundCanvas.transform.localScale.x), 0);
        }
    }
}
