// Part of the stand-in for the Unity engine: cameras keep their settings and map world to screen; nothing is drawn.
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        float m_aspect = -1f;

        // the first enabled camera tagged "MainCamera" (else the first enabled camera)
        public static Camera main
        {
            // Unity gives null when no enabled camera is tagged MainCamera; this stub falls back
            // to another camera instead.
            get
            {
                Camera first = null;
                foreach (GameObject go in EngineHost.AllObjects())
                {
                    if (!go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c == null || !c.enabled) continue;
                    if (go.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float far { get { return farClipPlane; } set { farClipPlane = value; } }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.02f);
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }

        public int pixelWidth { get { return (int)(rect.width * (targetTexture != null ? targetTexture.width : Screen.width)); } }
        public int pixelHeight { get { return (int)(rect.height * (targetTexture != null ? targetTexture.height : Screen.height)); } }

        // width / height of the view unless set
        public float aspect
        {
            get { return m_aspect > 0f ? m_aspect : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
            set { m_aspect = value; }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = transform.InverseTransformPoint(position);
            Vector3 s = transform.lossyScale;
            v = Vector3.Scale(v, s);
            float halfH, halfW;
            if (orthographic)
            {
                halfH = orthographicSize;
            }
            else
            {
                halfH = v.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                if (halfH == 0f) halfH = 1e-6f;
            }
            halfW = halfH * aspect;
            float x = rect.x * pixelWidth / rect.width + (v.x / halfW + 1f) * 0.5f * pixelWidth;
            float y = rect.y * pixelHeight / rect.height + (v.y / halfH + 1f) * 0.5f * pixelHeight;
            return new Vector3(x, y, v.z);
        }

        // nothing is drawn
        public void Render() { }
    }
}
