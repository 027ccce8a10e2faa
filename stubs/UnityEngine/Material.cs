// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A material: its shader, render queue, keywords and property values kept per property
    /// name. `color` is "_Color", `mainTexture` is "_MainTex". Nothing is drawn with it.</summary>
    public class Material : Object
    {
        private static readonly int ColorId = Shader.PropertyToID("_Color");
        private static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        private readonly PropertySheet sheet = new PropertySheet();
        private readonly List<string> keywords = new List<string>();
        private int queue = -1;

        /// <summary>The renderer this material was instanced for by Renderer.material(s) (not Unity API).</summary>
        internal Renderer instanceOwner;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = string.Empty;
        }

        public Material(Material source)
        {
            if (source != null)
            {
                shader = source.shader;
                name = source.name;
                sheet.CopyFrom(source.sheet);
                keywords.AddRange(source.keywords);
                queue = source.queue;
            }
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor(ColorId); }
            set { SetColor(ColorId, value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture(MainTexId); }
            set { SetTexture(MainTexId, value); }
        }

        public bool HasProperty(string name)
        {
            return sheet.Has(Shader.PropertyToID(name));
        }

        public void SetFloat(string name, float value)
        {
            sheet.Set(Shader.PropertyToID(name), value);
        }

        public float GetFloat(string name)
        {
            return sheet.Get<float>(Shader.PropertyToID(name));
        }

        public void SetColor(string name, Color value)
        {
            sheet.Set(Shader.PropertyToID(name), value);
        }

        public void SetColor(int nameID, Color value)
        {
            sheet.Set(nameID, value);
        }

        public Color GetColor(string name)
        {
            return sheet.Get<Color>(Shader.PropertyToID(name));
        }

        public Color GetColor(int nameID)
        {
            return sheet.Get<Color>(nameID);
        }

        public void SetTexture(string name, Texture value)
        {
            sheet.Set(Shader.PropertyToID(name), value);
        }

        public void SetTexture(int nameID, Texture value)
        {
            sheet.Set(nameID, value);
        }

        public Texture GetTexture(int nameID)
        {
            return sheet.Get<Texture>(nameID);
        }

        /// <summary>Makes this material current for GL drawing; there is one pass here.</summary>
        public bool SetPass(int pass)
        {
            return pass == 0;
        }

        /// <summary>Kept, as in Unity, in the "name_ST" vector: scale in x/y, offset in z/w.</summary>
        public void SetTextureOffset(string name, Vector2 value)
        {
            int id = Shader.PropertyToID(name + "_ST");
            object old;
            Vector4 st = sheet.TryGet(id, out old) && old is Vector4 ? (Vector4)old : new Vector4(1f, 1f, 0f, 0f);
            sheet.Set(id, new Vector4(st.x, st.y, value.x, value.y));
        }

        public Vector2 GetTextureOffset(string name)
        {
            Vector4 st = sheet.Get<Vector4>(Shader.PropertyToID(name + "_ST"));
            return new Vector2(st.z, st.w);
        }
    }
}
