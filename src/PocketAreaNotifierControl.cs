/*
 * Drives a marker made of a sprite, two pivots and two line-renderer stops. SetArea opens the
 * pivots symmetrically, ShowNotifier aims the marker and activates every child, HideNotifier
 * deactivates children, optionally keeping both stops, and ColorStops tints both lines.
 */
using UnityEngine;

public class PocketAreaNotifierControl : MonoBehaviour
{
    public SpriteRenderer SpriteControl;
    public Transform CutterPivot;
    public Transform CutterPivot2;
    public LineRenderer[] Stops;

    public void SetArea(float AngleInput)
    {
        // This reduces to 90 - AngleInput; for 30 the pivots turn to -60 and +60 about Z. Stops
        // ride on the pivots only during the turn, then return to this transform.
        float AngleSetting = (180 - AngleInput * 2) / 2;
        Stops[0].transform.SetParent(CutterPivot);
        Stops[1].transform.SetParent(CutterPivot2);
        CutterPivot.localEulerAngles = new Vector3(0, 0, -AngleSetting);
        CutterPivot2.localEulerAngles = new Vector3(0, 0, AngleSetting);
        Stops[0].transform.SetParent(transform);
        Stops[1].transform.SetParent(transform);
    }

    public void ShowNotifier(Vector3 ForwardVector)
    {
        transform.forward = ForwardVector;
        transform.Rotate(new Vector3(90, 0, 0));
        SpriteControl.color = new Color(1, 1, 1, 0);
        foreach (Transform Element in transform)
        {
            Element.gameObject.SetActive(true);
        }
    }

    public void HideNotifier(bool Full)
    {
        SpriteControl.color = new Color(1, 1, 1, 0);
        foreach (Transform Element in transform)
        {
            if (Full || !Element.transform.Equals(Stops[0].transform) && !Element.transform.Equals(Stops[1].transform))
            {
                Element.gameObject.SetActive(false);
            }
        }
    }

    public void ColorStops(Color ColorInput)
    {
        Stops[0].startColor = ColorInput;
        Stops[0].endColor = ColorInput;
        Stops[1].startColor = ColorInput;
        Stops[1].endColor = ColorInput;
    }
}
