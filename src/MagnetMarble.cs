/*
 * Holds one marble's magnetic state and reacts to the world around it. Each call of the field
 * method pushes or pulls every other active marble in MagnetMarbleCollection by polarity, with an
 * inverse-square falloff. Collisions flip the polarity when a polarizing shooter hits before
 * aiming starts, and track contacts with other marbles in Paired. MagnetModificationZone writes
 * Modifier, MagneticFieldActive and FieldDisablingZones.
 */
using UnityEngine;
using static Persist;

public class MagnetMarble : MonoBehaviour
{
    public Rigidbody RigidbodyMarble;
    public SphereShadowControl SphereShadow;
    public bool NegativePolarity = false;
    public Transform PolarityIndicator;
    public int Paired = 0;
    public bool Evaluated = false;
    public MeshRenderer MarbleRenderer;
    public Material PolaritySwitchMaterial;
    public bool InWallCollision { get; set; }
    public bool MagneticFieldActive = true;
    public float Modifier = 1f;
    public int FieldDisablingZones { get; set; }
    public float PolaritySwitchTransition { get; set; }

    public void ExerciseMagneticFieldOld()
    {
        foreach (MagnetMarble MarbleInput in MagnetMarbleCollection)
        {
            // This marble's Modifier scales the distance. Modifier 2 halves the effective
            // distance, which strengthens and widens the field. Zero or negative values are
            // clamped to 0.0635, which multiplies the distance by about 15.7.
            float Distance = Vector3.Distance(MarbleInput.RigidbodyMarble.position, RigidbodyMarble.position) * (1f / Mathf.Clamp(Modifier, 0.0635f, 10f));

            // The active check is on the other marble, so a marble inside a disabling zone stops
            // being affected but still acts on others.
            if (Distance <= MagnetGameplay.MagneticForceRange && MarbleInput.MagneticFieldActive && !MarbleInput.Equals(this))
            {
                // 0.01 over the squared distance, capped at MagneticForce. Example: an effective
                // distance of 0.2 gives 0.25 before the cap. A distance of zero gives infinity,
                // which the cap limits.
                float FallOffForce = Mathf.Clamp(0.01f / (Mathf.Pow(Distance, 2)), 0f, MagnetGameplay.MagneticForce);

                // Equal polarities push the other marble away; opposite ones pull it toward this
                // marble.
                if (MarbleInput.NegativePolarity == NegativePolarity)
                {
                    MarbleInput.RigidbodyMarble.AddForce((MarbleInput.RigidbodyMarble.position - RigidbodyMarble.position).normalized * FallOffForce * MagnetGameplay.MagneticForce, ForceMode.Force);
                }
                else
                {
                    MarbleInput.RigidbodyMarble.AddForce((RigidbodyMarble.position - MarbleInput.RigidbodyMarble.position).normalized * FallOffForce * MagnetGameplay.MagneticForce, ForceMode.Force);
                }
            }
        }

        if (MagnetGameplay.MagnetPlaygroundStartControl.ColorBlind)
        {
            PositionIndicator();
        }

    }

    private void OnCollisionEnter(Collision CollisionHolder)
    {
        if (PhysicsAudio != null)
        {
            PhysicsAudio.RegisterCollision(CollisionHolder);
        }

        if (CollisionHolder.gameObject)
        {
            ShooterControl ShooterHolder = CollisionHolder.gameObject.GetComponent<ShooterControl>();
            if (ShooterHolder)
            {
                if (ShooterHolder.Polarizing && !MagnetGameplay.AimingStarted)
                {
                    if (NegativePolarity)
                    {
                        NegativePolarity = false;
                        ChangePolarityIndicator();
                    }
                    else
                    {
                        NegativePolarity = true;
                        ChangePolarityIndicator();
                    }
                    PolaritySwitchTransition = 0.5f;
                    // By this point ChangePolarityIndicator has replaced the materials, so slot 0
                    // already holds the new polarity material and the switch material is added on
                    // top of it.
                    MarbleRenderer.materials = new Material[]{ MarbleRenderer.materials[0], PolaritySwitchMaterial};
                    if (PhysicsAudio != null)
                    {
                        PhysicsAudio.PolaritySwitchShooterCollision();
                    }
                }
            }
            MagnetMarble MarbleHolder = CollisionHolder.gameObject.GetComponent<MagnetMarble>();
            if (MarbleHolder)
            {
                // Counts current contacts with other marbles; OnCollisionExit undoes it.
                Paired++;
                AchievementControl.UnlockUKVZK(MarbleHolder);
            }
        }
    }

    public void OnCollisionExit(Collision CollisionHolder)
    {
        if (CollisionHolder.gameObject && CollisionHolder.gameObject.GetComponent<MagnetMarble>())
        {
            // In the tutorial the count is not allowed to go below zero.
            if (MagnetGameplay.MagnetPlaygroundStartControl.Tutorial && Paired <= 0)
            {
                return;
            }
            Paired--;
        }
    }

    public void ChangePolarityIndicator()
    {
        if (NegativePolarity)
        {
            // Index 0 is the negative material and index 1 the positive one; children 0 and 1 of
            // the indicator follow the same order.
            MarbleRenderer.materials = new[] { MagnetGameplay.PolarityMaterials[0] };
            if (MagnetGameplay.MagnetPlaygroundStartControl.ColorBlind)
            {
                PolarityIndicator.GetChild(0).gameObject.SetActive(true);
                PolarityIndicator.GetChild(1).gameObject.SetActive(false);
            }
        }
        else
        {
            MarbleRenderer.materials = new[] { MagnetGameplay.PolarityMaterials[1] };
            if (MagnetGameplay.MagnetPlaygroundStartControl.ColorBlind)
            {
                PolarityIndicator.GetChild(0).gameObject.SetActive(false);
                PolarityIndicator.GetChild(1).gameObject.SetActive(true);
            }
        }
    }

    public void PositionIndicator()
    {
        // Converts the marble to screen coordinates and raises the indicator by 60 units scaled by
        // the canvas, so it sits above the marble on the UI.
        PolarityIndicator.transform.position = MagnetRotationDome.PrimaryCamera.WorldToScreenPoint(RigidbodyMarble.position) + new Vector3(0f, PlaygroundCanvas.transform.localScale.x * 60f);
    }

    private void OnEnable()
    {
        // Any exception, such as an unassigned shadow, is ignored so enabling always succeeds.
        try { SphereShadow.gameObject.SetActive(true); } catch { }
    }

    private void OnDisable()
    {
        try { SphereShadow.gameObject.SetActive(false); } catch { }
    }
}
