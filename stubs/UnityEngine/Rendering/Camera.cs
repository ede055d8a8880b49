// Stand-in for Unity's Camera and Light (data; the camera's projection maths are real, Render draws nothing), written from this project's callers.
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum LightType { Spot, Directional, Point, Area, Rectangle = 3, Disc }
    public enum LightShadows { None, Hard, Soft }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5, depth;
        public bool orthographic;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main => GameObject.all.Where(g => g && g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
        /// <summary>
        /// Here this is always Camera.main, whereas Unity gives the camera that is rendering at
        /// that moment and null otherwise.
        /// </summary>
        public static Camera current => main;
        public static Camera[] allCameras => GameObject.all.Where(g => g && g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled).ToArray();
        public static int allCamerasCount => allCameras.Length;

        public int pixelWidth => targetTexture ? targetTexture.width : (int)(Screen.width * rect.width);
        public int pixelHeight => targetTexture ? targetTexture.height : (int)(Screen.height * rect.height);
        public float aspect => (float)pixelWidth / Mathf.Max(1, pixelHeight);
        /// <summary>
        /// It has an empty body and draws nothing, whereas Unity renders the camera into its
        /// target.
        /// </summary>
        public void Render() { }

        float HalfH(float z) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = transform.InverseTransformPoint(p);
            float hh = HalfH(l.z), hw = hh * aspect;
            return new Vector3(0.5f + 0.5f * l.x / hw, 0.5f + 0.5f * l.y / hh, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float hh = HalfH(v.z), hw = hh * aspect;
            return transform.TransformPoint(new Vector3((v.x - 0.5f) * 2 * hw, (v.y - 0.5f) * 2 * hh, v.z));
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        public Ray ViewportPointToRay(Vector3 v)
        {
            if (orthographic) { var o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)); return new Ray(o, transform.forward); }
            var far = ViewportToWorldPoint(new Vector3(v.x, v.y, 1));
            // The ray starts at the camera's position here, whereas Unity's starts on the near
            // plane.
            return new Ray(transform.position, (far - transform.position).normalized);
        }
        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
    }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1, range = 10, spotAngle = 30, shadowStrength = 1, bounceIntensity = 1;
        public LightShadows shadows;
        public int cullingMask = -1;
    }
}
