using UnityEngine;
using UnityEngine.UI;

//A class used to help new players.
//If more than X amount of time has passed since the shooter has been moved, this class activates.
public class ArrowPointerControl : MonoBehaviour
{
    public Animator ArrowPointerAnimator;

    public int Repetitions;

    public int MarbleToFocusOn { get; set; }

    public Image ArrowRawImage;

    public bool Block { get; set; }

    private int PlayCount;

    /// <summary>
    /// The arrow is repositioned every physics step so it follows the moving marble.
    /// </summary>
    void FixedUpdate ()
    {
        PositionArrow();
    }

    //Used in animation controller to increment play, this will then deactivate the object if the amount of times played matches the repetitions field.
    public void IncrementPlay ()
    {
        PlayCount++;

        // Called from an animation event; the pointer hides itself after Repetitions plays.
        if (Repetitions <= PlayCount)
        {
            ToggleImage(false);
        }
    }

    public void ToggleImage(bool Enabled)
    {
        ArrowRawImage.enabled = Enabled;
        // Disabling the component also stops FixedUpdate from repositioning the arrow while it is
        // hidden.
        enabled = Enabled;
        ArrowPointerAnimator.enabled = Enabled;
    }

    public void ToggleArrowPointer (bool Visible, int MarbleFocus)
    {
        // The focus index is stored first, even when hiding or when blocked, so the positioning
        // below and later uses the newest marble.
        MarbleToFocusOn = MarbleFocus;

        if (Visible)
        {
            if (Block == true)
            {
                return;
            }

            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            ToggleImage(true);

            //Restart the animation (call it at the beginning)
            ArrowPointerAnimator.Play(0, 0, 0);

            PlayCount = 0;

            PositionArrow();
        }

        //Deactivate if flag is set to false.
        else
        {
            ToggleImage(false);
        }
    }

    public void PositionArrow ()
    {
        // The screen point is raised by 85 units scaled by the canvas scale, so the gap above the
        // marble stays the same at any resolution. MarbleToFocusOn must be a valid index into
        // SpinMarbleCollection.
        transform.position = Persist.SpinRotationDome.PrimaryCamera.WorldToScreenPoint(Persist.SpinMarbleCollection[MarbleToFocusOn].transform.position) + new Vector3(0,85)*Persist.PlaygroundCanvas.transform.localScale.x;
    }
}
