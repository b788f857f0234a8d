/*
 * Scales a shadow sprite with the height of the sphere that its position constraint follows.
 * InitiateSphereShadow must run before OffsetShadowSize. It reads the sphere from constraint
 * source 0 and sets the base size and the height threshold that OffsetShadowSize compares against.
 */
using UnityEngine;
using UnityEngine.Animations;

public class SphereShadowControl : MonoBehaviour
{
    public PositionConstraint ShadowConstraint;
    public SpriteRenderer ShadowRenderer;


    Transform SphereTransform;
    Vector3 InitialSize;
    float ShadowOffsetTriggerY;
    bool Landed;
    const float ShadowSizeOffset = .836f;

    public void InitiateSphereShadow()
    {
        SphereTransform = ShadowConstraint.GetSource(0).sourceTransform;
        // The threshold is half the sphere's local y scale plus .015.
        ShadowOffsetTriggerY = (SphereTransform.localScale.y / 2f) + .015f;
        // Example: a sphere of local scale 1 gives a base shadow of .836 on each axis.
        InitialSize = SphereTransform.localScale * ShadowSizeOffset;
        transform.localScale = InitialSize;
    }

    public void OffsetShadowSize()
    {
        float YPos = SphereTransform.position.y;

        // Airborne, the scale follows the height above the threshold each call; landed, it is set
        // back once. Example: 0.5 above gives 1.18 times InitialSize.
        if (YPos > ShadowOffsetTriggerY){
            transform.localScale = InitialSize * (1 + ((YPos - ShadowOffsetTriggerY) * .36f));
            Landed = false;
        }
        else
        {
            if (Landed == false)
            {
                transform.localScale = InitialSize;
                Landed = true;
            }
        }
    }
}
