// Stand-in for the Unity engine: cameras with real projection math from their transform, lights and particle systems (nothing is drawn).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float? aspectValue;

        // Host/test: how many times Render() was called.
        public int RenderCount;

        // The first live enabled camera tagged "MainCamera", else the first live enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera camera in EngineLoop.LiveObjects<Camera>())
                {
                    if (camera.isActiveAndEnabled)
                    {
                        if (camera.CompareTag("MainCamera"))
                        {
                            return camera;
                        }
                        first = first ?? camera;
                    }
                }
                return first;
            }
        }

        public bool orthographic { get; set; } = true;

        public float orthographicSize { get; set; } = 5f;

        public float fieldOfView { get; set; } = 60f;

        public float aspect { get => aspectValue ?? pixelWidth / (float)pixelHeight; set => aspectValue = value; }

        public float nearClipPlane { get; set; } = 0.3f;

        public RenderTexture targetTexture { get; set; }

        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;

        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        // Draws nothing but the background colour into the target texture, and counts the call.
        public void Render()
        {
            RenderCount++;
            if (targetTexture != null)
            {
                Array.Fill(targetTexture.pixels, backgroundColor);
            }
        }

        // Viewport: (0,0) bottom left to (1,1) top right; z is the distance along the camera's forward axis.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            return new Vector3(0.5f + local.x / (2f * halfHeight * aspect), 0.5f + local.y / (2f * halfHeight), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfHeight * aspect, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * pixelWidth, viewport.y * pixelHeight, viewport.z);
        }

        // Orthographic: a ray along forward from the near plane; perspective: from the camera through the point on the near plane.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 onNearPlane = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(onNearPlane, orthographic ? transform.forward : onNearPlane - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, 0f));

        private float HalfHeightAt(float distance) => orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
    }

    public class Light : Behaviour
    {
    }

    public class ParticleSystem : Component
    {
        private float shapeRadius = 1f;

        public ShapeModule shape => new ShapeModule(this);

        // A view of the system's stored shape values (a copy of the module still writes to the system).
        public struct ShapeModule
        {
            private readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float radius { get => system.shapeRadius; set => system.shapeRadius = value; }
        }
    }
}
