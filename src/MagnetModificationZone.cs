/*
 * Acts as a trigger volume scaled to its range. A marble inside it either loses its magnetic field
 * or has the coefficient added to its Modifier, and leaving the zone reverses the change.
 */
using UnityEngine;

public class MagnetModificationZone : MonoBehaviour
{
    private float ModificationCoefficient;

    public void InitiateModificationZone(float CoefficientInput, float RangeInput)
    {
        ModificationCoefficient= CoefficientInput;
        // The uniform scale means the range sets the collider size in local units.
        transform.localScale = new Vector3(RangeInput, RangeInput, RangeInput);

    }

    private void OnTriggerEnter(Collider CollisionObject)
    {
        MagnetMarble MarbleHolder = CollisionObject.GetComponent<MagnetMarble>();
        if (MarbleHolder)
        {
            // -0.99 lets the -1 coefficient used by the level generator qualify; disabling zones
            // leave Modifier untouched.
            if (ModificationCoefficient < (-0.99f))
            {
                MarbleHolder.FieldDisablingZones++;
                MarbleHolder.MagneticFieldActive = false;
                return;
            }
            // Additive, so overlapping zones stack: two +1 zones give a Modifier of 3 until the
            // marble leaves them.
            MarbleHolder.Modifier += ModificationCoefficient;

        }
    }

    private void OnTriggerExit(Collider CollisionObject)
    {
        MagnetMarble MarbleHolder = CollisionObject.GetComponent<MagnetMarble>();
        if (MarbleHolder)
        {
            if (ModificationCoefficient < (-0.99f))
            {
                // The field comes back only once the marble has left every field-disabling zone.
                MarbleHolder.FieldDisablingZones--;
                MarbleHolder.MagneticFieldActive = MarbleHolder.FieldDisablingZones == 0;
                return;
            }
            MarbleHolder.Modifier -= ModificationCoefficient;

        }
    }
}
