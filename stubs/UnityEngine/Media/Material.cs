// Stand-in for Unity's Material and Shader: store the properties and globals that are set and give them back; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, float> floats;
        private readonly Dictionary<string, Color> colors;
        private readonly Dictionary<string, Texture> textures;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
            floats = new Dictionary<string, float>();
            colors = new Dictionary<string, Color>();
            textures = new Dictionary<string, Texture>();
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Shader shader { get; set; }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float value) ? value : 0f;
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return colors.TryGetValue(name, out Color value) ? value : default(Color);
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return textures.TryGetValue(name, out Texture value) ? value : null;
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> PropertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<int, float> GlobalFloats = new Dictionary<int, float>();
        private static readonly Dictionary<int, Vector4> GlobalVectors = new Dictionary<int, Vector4>();

        static Shader()
        {
            EngineHost.Resetting += () =>
            {
                GlobalFloats.Clear();
                GlobalVectors.Clear();
            };
        }

        private Shader()
        {
        }

        // Every shader name exists in the stand-in: Find gives one Shader per name.
        public static Shader Find(string name)
        {
            if (!Shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                Shaders[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            if (!PropertyIds.TryGetValue(name, out int id))
            {
                // IDs here are 1, 2, 3 and on, in the order names are first asked for, and they
                // stay fixed for the run; Unity hands out other numbers, so only whether two IDs
                // are equal carries over.
                id = PropertyIds.Count + 1;
                PropertyIds[name] = id;
            }
            return id;
        }

        public static void SetGlobalFloat(string name, float value)
        {
            SetGlobalFloat(PropertyToID(name), value);
        }

        public static void SetGlobalFloat(int nameID, float value)
        {
            GlobalFloats[nameID] = value;
        }

        public static float GetGlobalFloat(string name)
        {
            return GlobalFloats.TryGetValue(PropertyToID(name), out float value) ? value : 0f;
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
            GlobalVectors[PropertyToID(name)] = value;
        }

        public static Vector4 GetGlobalVector(string name)
        {
            return GlobalVectors.TryGetValue(PropertyToID(name), out Vector4 value) ? value : default(Vector4);
        }
    }
}
