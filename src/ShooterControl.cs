/*
 * Shooter sphere component. LoadShooterPicture renders the sphere with a capture camera into a
 * sprite for both contact-point pictures. GetContactPoint turns the picker's Target offset into a
 * world point by raycasting along the shot. OnCollisionEnter passes contacts to the physics audio
 * and, by GameType, to the Spin or Pocket gameplay's MarkHit. The shadow object is shown and
 * hidden along with the shooter.
 */
using UnityEngine;

public class ShooterControl : MonoBehaviour
{
    public Camera ShooterCaptureCamera;
    public Rigidbody ShooterRigidbody;
    public MeshRenderer ShooterRenderer;
    public SphereCollider ShooterCollider;
    public SphereShadowControl SphereShadow;

    public bool MarkedForRetrieval { get; set; }
    public bool Polarizing { get; set; }
    public string GameType { get; set; }
    public bool AdvancePhysics { get; set; }
    public bool InWallCollision { get; set; }
    public bool Pocketed { get; set; }

    public GameObject AdditionalObject { get; set; }

	/// <summary>
	/// Renders the sphere once into a texture sized to the picker picture and sets it as both
	/// holders' sprite. GlossEnabled and RotationInDegrees are changed on the shared material just
	/// for the capture and then set to 1 and 0. The active render texture is saved and put back.
	/// </summary>
	public void LoadShooterPicture()
    {
        Vector2 PictureSize = Persist.ShooterContactPoint.Holder.rectTransform.rect.size;
        RenderTexture RenderTextureHolder = RenderTexture.active;
        RenderTexture ShooterRenderTexture = new RenderTexture ((int)PictureSize.x, (int)PictureSize.y, 24);
        Texture2D CustomTexture = new Texture2D ((int)PictureSize.x, (int)PictureSize.y, TextureFormat.ARGB32, false);
        if (ShooterRenderer.sharedMaterial.HasProperty ("GlossEnabled"))
        {
            ShooterRenderer.sharedMaterial.SetInt ("GlossEnabled", 0);
        }
        ShooterRenderer.sharedMaterial.SetFloat ("RotationInDegrees", 90);
        RenderTexture.active = ShooterRenderTexture;
        // Orthographic half-height equal to half the x scale, so an object one scale unit wide
        // just fills the frame height.
        ShooterCaptureCamera.orthographicSize = transform.localScale.x / 2;
        ShooterCaptureCamera.targetTexture = ShooterRenderTexture;
        ShooterCaptureCamera.Render ();
        // ReadPixels copies from the active render texture, which is why it is set to the capture
        // texture above.
        CustomTexture.ReadPixels (new Rect (0, 0, (int)PictureSize.x, (int)PictureSize.y), 0, 0);
        CustomTexture.Apply ();
        if (ShooterRenderer.sharedMaterial.HasProperty ("GlossEnabled"))
        {
            ShooterRenderer.sharedMaterial.SetInt ("GlossEnabled", 1);
        }
        ShooterRenderer.sharedMaterial.SetFloat ("RotationInDegrees", 0);
        RenderTexture.active = RenderTextureHolder;
        // The picture is read into CustomTexture, so the render texture is let go.
        ShooterCaptureCamera.targetTexture = null;
        Destroy (ShooterRenderTexture);
        Sprite ShooterPictureSprite = Sprite.Create (CustomTexture, new Rect (Vector2.zero, PictureSize), new Vector2 (0.5f, 0.5f));
        Persist.ShooterContactPoint.Holder.sprite = ShooterPictureSprite;
        Persist.ShooterContactPoint.MirrorHolder.sprite = ShooterPictureSprite;
        // The capture camera is turned off after its one render.
        ShooterCaptureCamera.gameObject.SetActive (false);
    }

    /// <summary>
    /// Converts the picker's dot offset into a world point on the shooter, seen along
    /// ShootDirection.
    /// </summary>
    public Vector3 GetContactPoint(Vector3 ShootDirection)
    {
        // UI pixels to world units: scale divided by the holder width. For example, with a width
        // of 200 px and a scale of 1, a dot 50 px right is 0.25 units.
        Vector2 ContactOffset = Persist.ShooterContactPoint.Target.anchoredPosition * (transform.localScale.x / Persist.ShooterContactPoint.Holder.rectTransform.rect.width);
        Vector3 UpDirection = Vector3.up;
        // In Unity's left-handed axes, Cross(forward, up) points left, so subtracting it below
        // moves the origin right for a positive x offset. A ShootDirection parallel to up gives a
        // zero vector.
        Vector3 RightDirection = Vector3.Cross (ShootDirection, UpDirection).normalized;
        // The ray starts one scale unit behind the centre, shifted by the offset, and points along
        // the shot.
        Ray ContactPointRay = new Ray ((transform.position - ShootDirection * transform.localScale.x) - RightDirection * ContactOffset.x + UpDirection * ContactOffset.y, ShootDirection);
        RaycastHit ContactPointRayHit;
        // The hit result is not checked; when nothing is hit, the default RaycastHit gives
        // Vector3.zero as the point.
        Physics.Raycast (ContactPointRay, out ContactPointRayHit);
        return ContactPointRayHit.point;
    }

	public void ToggleShooter(bool EnabledInput)
    {
        gameObject.SetActive (EnabledInput);
        SphereShadow.gameObject.SetActive (EnabledInput);
    }

    /// <summary>
    /// In the Pocket game, a pocketed shooter ignores all contacts. Collision audio is sent only
    /// while AdvancePhysics is false, and only the Spin and Pocket types report marble hits.
    /// </summary>
    void OnCollisionEnter (Collision CollisionObject)
    {
        if (GameType == "Pocket")
        {
            if (Pocketed == true)
            {
                return;
            }
        }
        if (AdvancePhysics == false)
        {
            if (Persist.PhysicsAudio != null)
            {
                Persist.PhysicsAudio.RegisterCollision (CollisionObject);
            }
        }
        if (CollisionObject.gameObject)
        {
            if (GameType == "Spin")
            {
                SpinMarble MarbleDetected = CollisionObject.gameObject.GetComponent <SpinMarble> ();
                if (MarbleDetected)
                {
                    Persist.SpinGameplay.MarkHit (MarbleDetected, gameObject);
                }
            }
            if (GameType == "Pocket")
            {
                PocketMarble MarbleDetected = CollisionObject.gameObject.GetComponent <PocketMarble> ();
                if (MarbleDetected)
                {
                    Persist.PocketGameplay.MarkHit (MarbleDetected, gameObject);
                }
            }
        }
    }

    void OnEnable ()
    {
        // The shadow follows the shooter's active state; the try/catch keeps an unassigned
        // SphereShadow from throwing here.
        try
        {
            SphereShadow.gameObject.SetActive (true);
        }
        catch { }
    }

    void OnDisable ()
    {
        try
        {
            SphereShadow.gameObject.SetActive (false);
        }
        catch { }
    }
}
