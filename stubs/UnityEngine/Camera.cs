// Stand-in for UnityEngine.Camera: keeps its settings and does the projection maths of a full-screen view; nothing is drawn.

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float depth { get; set; }

        public int cullingMask { get; set; } = -1;

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.02f);

        public RenderTexture targetTexture { get; set; }

        // The enabled camera tagged MainCamera on an active object.
        public static Camera main
        {
            get
            {
                foreach (Camera cam in allCameras)
                {
                    if (cam.CompareTag("MainCamera"))
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        // Enabled cameras on active objects.
        public static Camera[] allCameras
        {
            get
            {
                System.Collections.Generic.List<Camera> cameras = new System.Collections.Generic.List<Camera>();
                foreach (Camera cam in FindObjectsOfType<Camera>())
                {
                    if (cam.enabled)
                    {
                        cameras.Add(cam);
                    }
                }
                return cameras.ToArray();
            }
        }

        // Pixel size of what the camera draws into: its target texture, else the screen.
        public int pixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        public int pixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        public float aspect
        {
            get { return pixelHeight > 0 ? pixelWidth / (float)pixelHeight : 1f; }
        }

        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            depth = other.depth;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            targetTexture = other.targetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        // Draws the view into the target in Unity; nothing is drawn here.
        public void Render()
        {
        }

        // Viewport point: x and y in 0..1 across the view, z the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 d = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeightAt(d.z);
            float halfWidth = halfHeight * aspect;
            return new Vector3((d.x / halfWidth + 1f) * 0.5f, (d.y / halfHeight + 1f) * 0.5f, d.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            float halfWidth = halfHeight * aspect;
            Vector3 d = new Vector3((position.x * 2f - 1f) * halfWidth, (position.y * 2f - 1f) * halfHeight, position.z);
            return transform.position + transform.rotation * d;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }

        // Half the view's height at the given distance in front of the camera.
        private float HalfHeightAt(float distance)
        {
            if (orthographic)
            {
                return orthographicSize;
            }
            return distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        // Whether the point lies inside the view between the clip planes.
        internal bool Sees(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return v.z >= nearClipPlane && v.z <= farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
        }
    }
}
