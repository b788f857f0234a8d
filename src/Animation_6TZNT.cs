/*
 * Animates an eye-and-ring effect on a child of a physics sphere, using two materials that share
 * one set of shader property IDs. Start finds the property IDs by scanning RingMaterial's shader,
 * reads the starting pupil values, and snapshots every property of both materials. FixedUpdate
 * keeps RingTransform facing along the camera's forward, then runs EffectTrigger, EyeLookAround
 * and PupilChange in that order. EffectTrigger starts an eye move or a pupil change when its pause
 * has passed, and the other two ease it over 0.5 s. Both easing methods write the shared
 * CurrentSizeAndOffsetHolder into _SizeAndOffset, and OnDisable writes the snapshots back. Nothing
 * runs per step unless the parent has a Rigidbody.
 */
using System.Collections.Generic;
using UnityEngine;

public class Animation_6TZNT : MonoBehaviour
{
    public Material RingMaterial;
    public Material EyeMaterial;
    public Transform RingTransform;

    /// <summary>
    /// Rigidbody of the parent object; while null, FixedUpdate does nothing, so neither the ring
    /// nor the eye ever animates.
    /// </summary>
    Rigidbody SphereRigidbody;
    /// <summary>
    /// Name and ID for each property index of RingMaterial's shader. The same index also selects
    /// entries in both snapshot lists and the type check on EyeMaterial's shader.
    /// </summary>
    KeyValuePair<string, int> [] PropertyIDs;
    /// <summary>
    /// Snapshot of RingMaterial's values, one entry per PropertyIDs index; a float is stored in x
    /// with the other components zero.
    /// </summary>
    List<Vector4> RingMaterialProperties = new List<Vector4> ();
    List<Vector4> EyeMaterialProperties = new List<Vector4> ();
    int SizeAndOffsetID;
    int OuterFlameRadiusID;
    int InnerFlameRadiusID;

    /// <summary>
    /// [0] is the offset the current eye move starts from and [1] is the offset it moves to.
    /// </summary>
    Vector2 [] EyeLookAroundPositions = new Vector2 []
    {
        Vector2.zero,
        Vector2.zero
    };
    /// <summary>
    /// [0] start time of the current phase, [1] pause after a move (0.5 s), [2] largest random
    /// offset radius (0.3), [3] count of moves started, [4] extra wait added after a move back to
    /// centre.
    /// </summary>
    float [] EyeLookAroundFloats = new float []
    {
        0f,
        0.5f,
        0.3f,
        0f,
        0f
    };
    bool EyeLookAroundActive;
    /// <summary>
    /// [0] and [1] are the start and end (pupil size, flame radius) of a change; [2] is the random
    /// size range 0.05–0.1 and [3] the radius range 0.4–0.65.
    /// </summary>
    Vector2[] PupilChangeVectors = new Vector2 []
    {
        Vector2.zero,
        Vector2.zero,
        new Vector2 (0.05f,0.1f),
        new Vector2 (0.4f,0.65f)
    };
    /// <summary>
    /// [0] start time of the current phase, [1] pause of 1 s between pupil changes.
    /// </summary>
    float [] PupilChangeFloats = new float []
    {
        0,
        1
    };
    bool PupilChangeActive;
    /// <summary>
    /// Working copy of _SizeAndOffset: PupilChange owns x and y, and EyeLookAround owns z and w.
    /// Each method rebuilds the vector keeping the other's half, so both can run in the same step.
    /// </summary>
    Vector4 CurrentSizeAndOffsetHolder;
    Vector3 CameraForward;
    /// <summary>
    /// Set once the body has been seen sleeping, so the ring is realigned only on the first such
    /// step.
    /// </summary>
    bool SleepingFlag;

    void Start ()
    {
        // Needs a parent transform; a parent without a Rigidbody leaves SphereRigidbody null and
        // turns off all per-step work.
        SphereRigidbody = this.transform.parent.GetComponent <Rigidbody> ();
        if (SphereRigidbody != null)
        {
            RingTransform.forward = Camera.main.transform.forward;
        }
        PropertyIDs = new KeyValuePair<string, int> [RingMaterial.shader.GetPropertyCount ()];
        for (int Index = 0; Index < PropertyIDs.Length; Index++)
        {
            PropertyIDs [Index] = new KeyValuePair<string,int> (RingMaterial.shader.GetPropertyName (Index), RingMaterial.shader.GetPropertyNameId (Index));
            if (PropertyIDs [Index].Key == "_SizeAndOffset")
            {
                // The pupil's starting size and radius come from the eye material, and start
                // equals end, so the first change eases from the current look.
                CurrentSizeAndOffsetHolder = EyeMaterial.GetVector (PropertyIDs[Index].Value);
                PupilChangeVectors [0] = new Vector2 (CurrentSizeAndOffsetHolder.x, CurrentSizeAndOffsetHolder.y);
                PupilChangeVectors [1] = PupilChangeVectors [0];
                SizeAndOffsetID = PropertyIDs [Index].Value;
            }
            if (PropertyIDs [Index].Key == "_RingRadius")
            {
                OuterFlameRadiusID = PropertyIDs [Index].Value;
            }
            if (PropertyIDs [Index].Key == "_FlameRadius")
            {
                InnerFlameRadiusID = PropertyIDs [Index].Value;
            }
        }
        // Runs after the ID scan, because GatherMaterialPropertyValues reads values through
        // PropertyIDs.
        GatherMaterialPropertyValues (RingMaterial,RingMaterialProperties);
        GatherMaterialPropertyValues (EyeMaterial,EyeMaterialProperties);
        // Both pause timers count from Start, so the first eye move comes after 0.5 s and the
        // first pupil change after 1 s.
        EyeLookAroundFloats [0] = Time.fixedTime;
        PupilChangeFloats [0] = Time.fixedTime;
    }

    /// <summary>
    /// The ring is realigned when the camera's forward has changed, when the body is awake, or on
    /// the first step after it falls asleep. A sleeping body under a still camera skips the
    /// transform write, but the eye effects still run every step.
    /// </summary>
    void FixedUpdate ()
    {
        if (SphereRigidbody != null)
        {
            Vector3 CameraCurrentForward = Camera.main.transform.forward;
            bool RingHasDisplacement = false;
            // Vector3.Equals compares components exactly, unlike the approximate ==, so even a
            // tiny camera turn counts as a change.
            if (!CameraCurrentForward.Equals (CameraForward))
            {
                RingHasDisplacement = true;
            }
            else
            {
                if (!SphereRigidbody.IsSleeping ())
                {
                    SleepingFlag = false;
                    RingHasDisplacement = true;
                }
                else
                {
                    if (!SleepingFlag)
                    {
                        RingHasDisplacement = true;
                        SleepingFlag = true;
                    }
                }
            }
            if (RingHasDisplacement)
            {
                RingTransform.forward = CameraCurrentForward;
                CameraForward = CameraCurrentForward;
            }
            PalantirEffects ();
        }
    }

    /// <summary>
    /// Appends one value per PropertyIDs index to HolderInput. The type is read from
    /// MaterialInput's own shader, while the ID comes from RingMaterial's shader.
    /// </summary>
    void GatherMaterialPropertyValues (Material MaterialInput, List<Vector4> HolderInput)
    {
        for (int Index = 0; Index < PropertyIDs.Length; Index++)
        {
            if (MaterialInput.shader.GetPropertyType (Index) == UnityEngine.Rendering.ShaderPropertyType.Float)
            {
                HolderInput.Add (new Vector4 (MaterialInput.GetFloat (PropertyIDs[Index].Value), 0, 0, 0));
            }
            else
            {
                HolderInput.Add (MaterialInput.GetVector (PropertyIDs [Index].Value));
            }
        }
    }

    void PalantirEffects ()
    {
        EffectTrigger ();
        EyeLookAround ();
        PupilChange ();
    }

    /// <summary>
    /// Starts at most one eye move and one pupil change per step, and only while that effect is
    /// idle. Each start sets a new target and stamps the start time that the easing method measures
    /// from.
    /// </summary>
    void EffectTrigger ()
    {
        if (!EyeLookAroundActive)
        {
            // An eye move starts once 0.5 s plus any extra wait has passed since the last move
            // ended.
            if (Time.fixedTime >= EyeLookAroundFloats [0] + EyeLookAroundFloats [1] + EyeLookAroundFloats [4])
            {
                float ModuloResponse = EyeLookAroundFloats [3] / 8;
                EyeLookAroundPositions [0] = EyeLookAroundPositions [1];
                EyeLookAroundFloats [4] = 0;
                // True when the count of earlier moves is a positive multiple of 8: with count 8,
                // 8 / 8 = 1 has no fraction, so the ninth move returns to centre. A count of 0
                // gives 0, which fails the > 0 test.
                if (ModuloResponse > 0 && ModuloResponse - Mathf.FloorToInt (ModuloResponse) == 0)
                {
                    EyeLookAroundPositions [1] = Vector2.zero;
                    EyeLookAroundFloats [4] = 1;
                }
                else
                {
                    // The int overload of Random.Range returns whole degrees from 0 to 359.
                    float RandomAngle = Random.Range (0, 360) * Mathf.Deg2Rad;
                    // A random direction scaled by a random length from 0 to 0.3.
                    EyeLookAroundPositions [1] = new Vector2 (Mathf.Sin (RandomAngle), Mathf.Cos (RandomAngle)) * Random.Range (0, EyeLookAroundFloats [2]);
                }
                EyeLookAroundFloats [3]++;
                EyeLookAroundActive = true;
                EyeLookAroundFloats [0] = Time.fixedTime;
            }
        }
        if (!PupilChangeActive)
        {
            // A pupil change starts 1 s after the previous one finished.
            if (Time.fixedTime >= PupilChangeFloats[0] + PupilChangeFloats [1])
            {
                PupilChangeVectors [0] = PupilChangeVectors [1];
                // New target: pupil size between 0.05 and 0.1, and flame radius between 0.4 and
                // 0.65.
                PupilChangeVectors [1] = new Vector2 (Random.Range (PupilChangeVectors [2].x, PupilChangeVectors [2].y), Random.Range (PupilChangeVectors [3].x, PupilChangeVectors [3].y));
                PupilChangeActive = true;
                PupilChangeFloats [0] = Time.fixedTime;
            }
        }
    }

    /// <summary>
    /// Eases the eye offset (z, w) from the start to the target over 0.5 s. For example, 0.25 s in
    /// gives a ratio of 0.5 and, with SmoothStep, the halfway point.
    /// </summary>
    void EyeLookAround ()
    {
        if (EyeLookAroundActive)
        {
            float TimeProgress = Time.fixedTime - EyeLookAroundFloats [0];
            if (TimeProgress >= 0)
            {
                try
                {
                    // Clamp returns exactly 1 once 0.5 s have passed, so the == 1 test below ends
                    // the move.
                    float TimeRatio = Mathf.Clamp ((TimeProgress / 0.5f), 0, 1);
                    CurrentSizeAndOffsetHolder = new Vector4 (CurrentSizeAndOffsetHolder.x, CurrentSizeAndOffsetHolder.y, Mathf.SmoothStep (EyeLookAroundPositions [0].x, EyeLookAroundPositions [1].x, TimeRatio), Mathf.SmoothStep (EyeLookAroundPositions [0].y, EyeLookAroundPositions [1].y, TimeRatio));
                    EyeMaterial.SetVector (SizeAndOffsetID, CurrentSizeAndOffsetHolder);
                    if (TimeRatio == 1)
                    {
                        EyeLookAroundActive = false;
                        // Restamping here makes the 0.5 s pause count from when the move ends, not
                        // from when it started.
                        EyeLookAroundFloats [0] = Time.fixedTime;
                    }
                }
                catch { }
            }
        }
    }

    /// <summary>
    /// Eases pupil size and flame radius over 0.5 s, like EyeLookAround, and drives both materials
    /// from the one radius.
    /// </summary>
    void PupilChange ()
    {
        if (PupilChangeActive)
        {
            float TimeProgress = Time.fixedTime - PupilChangeFloats [0];
            if (TimeProgress >= 0)
            {
                try
                {
                    float TimeRatio = Mathf.Clamp ((TimeProgress / 0.5f), 0, 1);
                    float FlameZhuRadius = Mathf.SmoothStep (PupilChangeVectors [0].y, PupilChangeVectors [1].y, TimeRatio);
                    float PupilSize = Mathf.SmoothStep (PupilChangeVectors [0].x, PupilChangeVectors [1].x, TimeRatio);
                    CurrentSizeAndOffsetHolder = new Vector4 (PupilSize, FlameZhuRadius, CurrentSizeAndOffsetHolder.z, CurrentSizeAndOffsetHolder.w);
                    EyeMaterial.SetVector (SizeAndOffsetID, CurrentSizeAndOffsetHolder);
                    // Outer radius is 5× on the ring and 2× on the eye. At radius 0.5, _RingRadius
                    // is 2.5 on the ring and 1.0 on the eye, and _FlameRadius is 0.5 on both.
                    RingMaterial.SetFloat (OuterFlameRadiusID, (FlameZhuRadius * 5));
                    RingMaterial.SetFloat (InnerFlameRadiusID, FlameZhuRadius);
                    EyeMaterial.SetFloat (OuterFlameRadiusID, (FlameZhuRadius * 2));
                    EyeMaterial.SetFloat (InnerFlameRadiusID, FlameZhuRadius);
                    if (TimeRatio == 1)
                    {
                        PupilChangeActive = false;
                        PupilChangeFloats [0] = Time.fixedTime;
                    }
                }
                catch { }
            }
        }
    }

    void OnDisable ()
    {
        // PropertyIDs is null when Start never ran, and then no snapshot exists to restore.
        if (PropertyIDs != null)
        {
            RestoreMaterialProperties ();
        }
    }

    /// <summary>
    /// Writes both snapshots back, choosing float or vector from EyeMaterial's shader type and
    /// applying that same choice to RingMaterial.
    /// </summary>
    void RestoreMaterialProperties ()
    {
        try
        {
            for (int Index = 0; Index < PropertyIDs.Length; Index ++)
            {
                if (EyeMaterial.shader.GetPropertyType (Index) == UnityEngine.Rendering.ShaderPropertyType.Float)
                {
                    EyeMaterial.SetFloat (PropertyIDs[Index].Value, EyeMaterialProperties [Index].x);
                    RingMaterial.SetFloat (PropertyIDs[Index].Value, RingMaterialProperties [Index].x);
                }
                else
                {
                    EyeMaterial.SetVector (PropertyIDs[Index].Value, EyeMaterialProperties [Index]);
                    RingMaterial.SetVector (PropertyIDs[Index].Value, RingMaterialProperties [Index]);
                }
            }
        }
        catch { }
    }
}
