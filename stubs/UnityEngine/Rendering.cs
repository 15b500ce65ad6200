// Stand-in for just enough of Unity's rendering and the components that hold values for it:
// Material keeps what is set on it, Graphics.Blit notes which material and pass drew into a
// RenderTexture, Shader and Texture are blank named placeholders. Nothing is drawn.
// Animator, Light, ParticleSystem, renderers and UI.Text hold their values and do nothing more.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ColorSpace { Gamma, Linear }

    public static class QualitySettings
    {
        public static ColorSpace activeColorSpace { get; set; } = ColorSpace.Gamma;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1920 by 1080 here, whereas Unity reports the real window
        /// size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new blank shader in this stub, unlike Unity, which returns null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Texture : Object { }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }
        /// <summary>The material that last drew into this texture; null for a plain copy.</summary>
        public Material drawnWith { get; internal set; }
        /// <summary>The shader pass used, -1 for all passes or a plain copy.</summary>
        public int pass { get; internal set; } = -1;
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            Blit(source, dest, null, -1);
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
            dest.drawnWith = mat;
            dest.pass = pass;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "" : shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            values = new Dictionary<string, object>(source.values);
        }

        public Shader shader { get; private set; }

        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetColor(string name, Color value) { values[name] = value; }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public void SetTexture(string name, Texture value) { values[name] = value; }
        public float GetFloat(string name) { return values.TryGetValue(name, out object v) ? (float)v : 0f; }
        public Color GetColor(string name) { return values.TryGetValue(name, out object v) ? (Color)v : new Color(0, 0, 0, 0); }
        public Vector4 GetVector(string name) { return values.TryGetValue(name, out object v) ? (Vector4)v : new Vector4(); }
        public Texture GetTexture(string name) { return values.TryGetValue(name, out object v) ? (Texture)v : null; }

        /// <summary>Every value set on the material, by property name.</summary>
        public IReadOnlyDictionary<string, object> Values { get { return values; } }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;

        /// <summary>
        /// This stub returns the shared material itself, whereas Unity's Renderer.material gives
        /// the renderer its own copy of the shared material.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public float range = 10f;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public float speed = 1f;

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
    }

    public class AnimationCurve { }

    public class SerializeField : System.Attribute { }

    public class HideInInspector : System.Attribute { }

    public class ExecuteInEditMode : System.Attribute { }

    public class TooltipAttribute : System.Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class RangeAttribute : System.Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class RequireComponent : System.Attribute
    {
        public RequireComponent(System.Type type) { }
    }

    public class AddComponentMenu : System.Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }
}
