// Stand-in for UnityEngine's Camera, Screen and RectTransformUtility (Unity engine): projection maths, nothing drawn.
namespace UnityEngine {
    public static class Screen {
        public static int width = 1280, height = 720; // set by the host
    }

    public class Camera : Behaviour {
        public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, depth;
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0, 0, 1, 1); // viewport part of the screen, 0..1
        Matrix4x4? proj;

        // First enabled camera tagged MainCamera on an active object.
        public static Camera main {
            get {
                foreach (var g in Engine.objects)
                    if (g.CompareTag("MainCamera") && g.Live)
                        foreach (var c in g.components) if (c is Camera cam && cam.enabled) return cam;
                return null;
            }
        }
        /// <summary>
        /// Always measured against Screen, even when targetTexture is set; Unity measures it
        /// against the target texture then.
        /// </summary>
        public Rect pixelRect {
            get => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
            set => rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height);
        }
        /// <summary>
        /// Read-only and always derived from pixelRect; Unity also lets aspect be set, until
        /// ResetAspect is called.
        /// </summary>
        public float aspect => pixelRect.width / pixelRect.height;
        public Matrix4x4 projectionMatrix {
            // Always perspective: this stub has no orthographic mode.
            get => proj ?? Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            set => proj = value;
        }
        public void ResetProjectionMatrix() { proj = null; }
        // Right-handed view space looking down -z, as Unity's.
        public Matrix4x4 worldToCameraMatrix {
            get { var flip = Matrix4x4.identity; flip[2, 2] = -1; return flip * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
        }

        // x, y in 0..1 across the viewport; z is the distance along the camera's forward axis.
        public Vector3 WorldToViewportPoint(Vector3 p) {
            Vector3 v = worldToCameraMatrix.MultiplyPoint(p);
            Vector4 c = projectionMatrix * new Vector4(v.x, v.y, v.z, 1);
            return new Vector3((c.x / c.w + 1) / 2, (c.y / c.w + 1) / 2, -v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) {
            Vector3 v = WorldToViewportPoint(p); Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }
        // View-space points on the near and far planes under viewport point (x, y).
        void Unproject(Vector3 vp, out Vector3 near, out Vector3 far) {
            Matrix4x4 inv = projectionMatrix.inverse;
            near = inv.MultiplyPoint(new Vector3(vp.x * 2 - 1, vp.y * 2 - 1, -1));
            far = inv.MultiplyPoint(new Vector3(vp.x * 2 - 1, vp.y * 2 - 1, 1));
        }
        public Vector3 ViewportToWorldPoint(Vector3 vp) {
            Unproject(vp, out Vector3 n, out Vector3 f);
            Vector3 d = f - n;
            return worldToCameraMatrix.inverse.MultiplyPoint(n + d * ((-vp.z - n.z) / d.z));
        }
        public Ray ViewportPointToRay(Vector3 vp) {
            Unproject(vp, out Vector3 n, out Vector3 f);
            Matrix4x4 toWorld = worldToCameraMatrix.inverse;
            Vector3 o = toWorld.MultiplyPoint(n);
            return new Ray(o, toWorld.MultiplyPoint(f) - o);
        }
        public Ray ScreenPointToRay(Vector3 p) {
            Rect r = pixelRect;
            return ViewportPointToRay(new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height));
        }
    }

    public static class RectTransformUtility {
        // Without a camera (overlay canvas) world units are screen pixels.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 p) => cam == null ? (Vector2)p : (Vector2)cam.WorldToScreenPoint(p);
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint) {
            Ray ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -1000), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
            Vector3 n = rect.rotation * Vector3.back;
            float den = Vector3.Dot(n, ray.direction), t = den == 0 ? -1 : Vector3.Dot(n, rect.position - ray.origin) / den;
            worldPoint = t < 0 ? Vector3.zero : ray.GetPoint(t);
            return t >= 0;
        }
    }
}
