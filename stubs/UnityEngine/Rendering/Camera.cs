// Stand-in for UnityEngine.Camera: draws nothing; converts points between screen, viewport and world
// space over its transform, its rect and its orthographic size or field of view.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float _aspect = -1f;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get { return Array.Find(allCameras, c => c.gameObject.tag == "MainCamera"); }
        }

        public static Camera[] allCameras
        {
            get
            {
                Camera[] live = FindObjectsOfType<Camera>();
                Array.Sort(live, (a, b) => a.depth.CompareTo(b.depth));
                return live;
            }
        }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                Rect r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }

        public float aspect
        {
            get { if (_aspect > 0f) return _aspect; Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; }
            set { _aspect = value; }
        }

        // World to camera space, camera looking down -z (OpenGL convention, as in Unity).
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Quaternion rot = transform.rotation;
                Vector3 pos = transform.position, r = rot * Vector3.right, u = rot * Vector3.up, f = rot * Vector3.forward;
                var m = new Matrix4x4();
                m.SetRow(0, new Vector4(r.x, r.y, r.z, -Vector3.Dot(r, pos)));
                m.SetRow(1, new Vector4(u.x, u.y, u.z, -Vector3.Dot(u, pos)));
                m.SetRow(2, new Vector4(-f.x, -f.y, -f.z, Vector3.Dot(f, pos)));
                m.SetRow(3, new Vector4(0f, 0f, 0f, 1f));
                return m;
            }
        }

        /// <summary>
        /// The body is empty, so nothing is drawn; in Unity, Render draws the camera's view right
        /// away into its target texture or the screen.
        /// </summary>
        public void Render() { }

        // Half the height of the view at distance z in front of the camera.
        private float HalfHeight(float z)
        {
            return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = HalfHeight(local.z);
            if (half == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (2f * half * aspect) + 0.5f, local.y / (2f * half) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float half = HalfHeight(position.z);
            var local = new Vector3((position.x - 0.5f) * 2f * half * aspect, (position.y - 0.5f) * 2f * half, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        public Ray ScreenPointToRay(Vector3 position)
        {
            position.z = nearClipPlane;
            Vector3 origin = ScreenToWorldPoint(position);
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : (origin - transform.position).normalized;
            return new Ray(origin, direction);
        }
    }
}
