/*
 * Places a helper image above each marble on screen, showing it only for marbles that are not
 * pocketed. Each marble's world position is projected to screen space through the primary camera
 * and then raised by NumeratorOffset scaled by the canvas scale. ControlNumeratorsVisibility
 * switches this object on or off, refreshes the positions, plays a sound, and can swap the arrow
 * pointer with the helpers.
 */
using UnityEngine;
using UnityEngine.UI;

//This component sits on the Canvas, it affects numerators of the marbles, it is implemented to allow for marbles to become invidual species besides just color from spin150. This component then utilizes the SpinMarble.NumerationHelperImages 
public class SpinMarbleNumerationHelper : MonoBehaviour
{
    public Image[] NumeratorImages;
    public Vector2 NumeratorsDimensions;

    public float NumeratorOffset;

    /// <summary>
    /// Applies one shared size to every numerator image.
    /// </summary>
    public void InitiateSpinMarbleNumerationHelper()
    {
        for (int i = 0; i < NumeratorImages.Length; i++)
        {
            NumeratorImages[i].rectTransform.sizeDelta = NumeratorsDimensions;
        }
    }

    public void RepositionNumerators()
    {
        // While this object is inactive, no image is moved or toggled, so they keep their last
        // state.
        if (gameObject.activeSelf)
        {
            //RepositionNumerator Visibility
            for (int i = 0; i < Persist.SpinMarbleCollection.Count; i++)
            {
                if (Persist.SpinMarbleCollection[i].Pocketed == false && Persist.SpinMarbleCollection[i].gameObject.activeSelf == true)
                {
                    Persist.SpinMarbleCollection[i].NumerationHelperImage.SetActive(true);

                    Vector3 TempPosition = Persist.SpinRotationDome.PrimaryCamera.WorldToScreenPoint(Persist.SpinMarbleCollection[i].transform.position);
                    // The offset follows the canvas scale, so with a scale of 0.5 and an offset of
                    // 40 the image sits 20 screen units above the marble.
                    Persist.SpinMarbleCollection[i].NumerationHelperImage.transform.position = TempPosition + new Vector3(0, Persist.PlaygroundCanvas.transform.localScale.x * NumeratorOffset, 0);
                }
                else
                {
                    Persist.SpinMarbleCollection[i].NumerationHelperImage.SetActive(false);
                }
            }
        }
    }

    public void RepositionSingleNumerator(SpinMarble SpinMarbleInput)
    {
        if (gameObject.activeSelf)
        {
            // Unlike the full pass, this does not check whether the marble is active, and it reads
            // the rigidbody position rather than the transform.
            if (SpinMarbleInput.Pocketed == false)
            {
                SpinMarbleInput.NumerationHelperImage.SetActive(true);

                Vector3 TempPosition = Persist.SpinRotationDome.PrimaryCamera.WorldToScreenPoint(SpinMarbleInput.RigidbodyMarble.position);
                SpinMarbleInput.NumerationHelperImage.transform.position = TempPosition + new Vector3(0, Persist.PlaygroundCanvas.transform.localScale.x * NumeratorOffset, 0);
            }
            else
            {
                SpinMarbleInput.NumerationHelperImage.SetActive(false);
            }
        }
    }

    public void ControlNumeratorsVisibility(bool Visible)
    {
        // Activation must come first, because RepositionNumerators does nothing while this object
        // is inactive.
        gameObject.SetActive(Visible);
        if (Visible)
        {
            RepositionNumerators();

            Persist.Sound.AudioPlayOneShot(9); //To sound like the value gets more visible

            // When set, the arrow pointer is hidden while the numerators are shown and restored
            // when they are hidden.
            if (WhiteArrowHide)
            {
                Persist.SpinGameplay.ArrowPointer.gameObject.SetActive(false);
            }
        }
        else
        {
            Persist.Sound.AudioPlayOneShot(10); //To sound like the value gets less visible

            if (WhiteArrowHide)
            {
                Persist.SpinGameplay.ArrowPointer.gameObject.SetActive(true);
            }
        }
    }
    public bool WhiteArrowHide;
}
