// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>A renderer keeps its materials and settings; nothing is drawn. `material`/`materials`
    /// make this renderer's own copies once, as Unity does; bounds come from the transform (and the
    /// mesh where one is known); isVisible asks the enabled cameras whether the bounds are in view.</summary>
    public class Renderer : Component
    {
        private static readonly Material[] NoMaterials = new Material[0];

        private Material[] shared = NoMaterials;
        private PropertySheet block;
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public bool receiveShadows { get; set; } = true;

        public bool useLightProbes { get; set; } = true;

        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set
            {
                if (shared.Length == 0)
                {
                    shared = new Material[1];
                }
                else
                {
                    shared = (Material[])shared.Clone();
                }
                shared[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = value == null ? NoMaterials : (Material[])value.Clone(); }
        }

        public Material material
        {
            get
            {
                if (shared.Length == 0)
                {
                    return null;
                }
                Material own = OwnCopy(shared[0]);
                if (own != shared[0])
                {
                    Material[] next = (Material[])shared.Clone();
                    next[0] = own;
                    shared = next;
                }
                return own;
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                Material[] next = (Material[])shared.Clone();
                for (int i = 0; i < next.Length; i++)
                {
                    next[i] = OwnCopy(next[i]);
                }
                shared = next;
                return (Material[])next.Clone();
            }
            set { sharedMaterials = value; }
        }

        private Material OwnCopy(Material source)
        {
            if ((object)source == null || source.instanceOwner == this)
            {
                return source;
            }
            Material copy = new Material(source);
            copy.name = source.name + " (Instance)";
            copy.instanceOwner = this;
            return copy;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                block = null;
                return;
            }
            block = new PropertySheet();
            block.CopyFrom(properties.sheet);
        }

        /// <summary>The local-space box of what this renderer draws, if known (not Unity API).</summary>
        internal virtual bool TryGetLocalBounds(out Bounds local)
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null)
            {
                local = filter.sharedMesh.bounds;
                return true;
            }
            local = default(Bounds);
            return false;
        }

        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Bounds local;
                if (!TryGetLocalBounds(out local))
                {
                    return new Bounds(t.position, Vector3.zero);
                }
                Vector3 min = local.min;
                Vector3 max = local.max;
                Bounds world = new Bounds(t.TransformPoint(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                    world.Encapsulate(t.TransformPoint(corner));
                }
                return world;
            }
        }
    }
}
