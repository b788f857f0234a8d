using UnityEngine;
using UnityEngine.Rendering;
using System;

/// <summary>
/// Marble body that can be recoloured, forwards its collisions to sound and scoring, and shows or
/// hides its drop shadow together with itself.
/// </summary>
public class SpinMarble : MonoBehaviour
{
    public Rigidbody RigidbodyMarble;
    public MeshRenderer MarbleMeshRenderer;

    public bool Pocketed { get; set; }
    public bool AdvancePhysics { get; set; } //Hold collisions until the SpinGamemode has processed the collision to affect marble number. If false, the physics will be processed as a normal collision

    public SphereShadowControl SphereShadow; //To enable when swapping playfield
    public GameObject NumerationHelperImage;

    public void ColorMarble(Color ColorInput)
    {
        Material[] Materials = new Material[MarbleMeshRenderer.materials.Length];
        for (int i=0; i<Materials.Length; i++)
        {
            // Each slot gets a new Material copied from the current one, so the colour change
            // reaches only this marble's renderer.
            Materials[i] = new Material(MarbleMeshRenderer.materials[i]);
            Materials[i].SetColor("MarkColorInput", ColorInput);
            // The replaced material is this renderer's own copy, so it is released (at the end of
            // the frame, after the new array has taken its place).
            Destroy(MarbleMeshRenderer.materials[i]);
        }
        // The array is assigned back as a whole, because changing elements of the returned
        // materials array would not reach the renderer.
        MarbleMeshRenderer.materials = Materials;
    }

    //This function us call from the various collideres in the playground registering collisions fromk main wall, rotating ring, and marbles
    private void OnCollisionEnter(Collision CollisionObject)
    {
        // Collisions are skipped while AdvancePhysics is true, and also while no PhysicsAudio
        // exists, in which case marble hits go unscored too.
        if (AdvancePhysics == false && Persist.PhysicsAudio != null)
        {
            Persist.PhysicsAudio.RegisterCollision(CollisionObject);

            // Matching is by collider name, so any object with "Marble" in its name counts as a
            // marble hit.
            if (CollisionObject.collider.name.Contains("Marble")) //And also serve the number system
            {
                Persist.SpinGameplay.MarkHit(this, CollisionObject.gameObject);
            }
        }
    }

    public bool InWallCollision;
    public bool OnRotatingRing { get; set; }

    private void OnEnable()
    {
        // An unassigned or destroyed shadow throws here, and the exception is swallowed so
        // enabling the marble still completes.
        try
        { SphereShadow.gameObject.SetActive(true); }
        catch { }
    }

    private void OnDisable()
    {
        try
        { SphereShadow.gameObject.SetActive(false); }
        catch { }
    }
}
