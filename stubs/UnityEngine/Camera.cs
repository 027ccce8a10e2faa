// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A camera keeps its settings; nothing is drawn. The projections between world, viewport
    /// and screen are computed from the transform (position and rotation, as Unity ignores scale here)
    /// and the perspective or orthographic projection, with the screen size from Screen or the target
    /// texture's size.</summary>
    public sealed class Camera : Behaviour
    {
        private float[] cullDistances = new float[32];
        private float fixedAspect = -1f;

        public static Camera main
        {
            get
            {
                Camera[] cameras = allCameras;
                for (int i = 0; i < cameras.Length; i++)
                {
                    if (cameras[i].CompareTag("MainCamera"))
                    {
                        return cameras[i];
                    }
                }
                return null;
            }
        }

        /// <summary>Every enabled camera on an active object, lowest depth first.</summary>
        public static Camera[] allCameras
        {
            get
            {
                Camera[] found = FindObjectsOfType<Camera>();
                List<Camera> result = new List<Camera>(found.Length);
                for (int i = 0; i < found.Length; i++)
                {
                    Camera c = found[i];
                    if (c != null && c.enabled && c.gameObject.activeInHierarchy)
                    {
                        result.Add(c);
                    }
                }
                // OrderBy is stable: equal depths keep the found order.
                return result.OrderBy(c => c.depth).ToArray();
            }
        }

        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float depth { get; set; }

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

        public RenderTexture targetTexture { get; set; }

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public bool layerCullSpherical { get; set; }

        /// <summary>The normalized viewport rectangle on the target.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public float[] layerCullDistances
        {
            get { return (float[])cullDistances.Clone(); }
            set
            {
                if (value == null || value.Length != 32)
                {
                    throw new ArgumentException("Array needs to contain exactly 32 floats for layerCullDistances.");
                }
                cullDistances = (float[])value.Clone();
            }
        }

        private float TargetWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        private float TargetHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        public Rect pixelRect
        {
            get
            {
                Rect r = rect;
                float w = TargetWidth;
                float h = TargetHeight;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }

        public int pixelWidth
        {
            get { return (int)pixelRect.width; }
        }

        public int pixelHeight
        {
            get { return (int)pixelRect.height; }
        }

        /// <summary>Width over height: as set, or from the pixel rectangle.</summary>
        public float aspect
        {
            get
            {
                if (fixedAspect > 0f)
                {
                    return fixedAspect;
                }
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { fixedAspect = value; }
        }

        /// <summary>Nothing is drawn; a target texture is left holding the camera's clear colour.</summary>
        public void Render()
        {
            if (targetTexture != null && (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox))
            {
                targetTexture.Fill(backgroundColor);
            }
        }

        private Vector3 ToCameraSpace(Vector3 world)
        {
            Transform t = transform;
            return Quaternion.Inverse(t.rotation) * (world - t.position);
        }

        private Vector3 FromCameraSpace(Vector3 local)
        {
            Transform t = transform;
            return t.position + t.rotation * local;
        }

        /// <summary>Half the view's height at distance 1 (perspective) or in units (orthographic).</summary>
        private float HalfHeightAt(float distance)
        {
            if (orthographic)
            {
                return orthographicSize;
            }
            return distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = ToCameraSpace(position);
            float z = local.z;
            float divisor = orthographic ? 1f : (Mathf.Abs(z) < 1e-6f ? (z < 0f ? -1e-6f : 1e-6f) : z);
            float halfH = HalfHeightAt(1f);
            float halfW = halfH * aspect;
            return new Vector3(0.5f + 0.5f * local.x / (divisor * halfW), 0.5f + 0.5f * local.y / (divisor * halfH), z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfH = HalfHeightAt(position.z);
            float halfW = halfH * aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
            return FromCameraSpace(local);
        }

        /// <summary>
        /// Private in this stub, whereas Unity's Camera exposes ViewportToScreenPoint and
        /// ScreenToViewportPoint as public methods.
        /// </summary>
        private Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        private Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            float w = p.width != 0f ? p.width : 1f;
            float h = p.height != 0f ? p.height : 1f;
            return new Vector3((position.x - p.x) / w, (position.y - p.y) / h, position.z);
        }

        /// <summary>A ray from the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            if (orthographic)
            {
                return new Ray(origin, transform.rotation * Vector3.forward);
            }
            return new Ray(origin, (origin - transform.position).normalized);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }
}
