// Part of the Unity engine stand-in: lights, renderers, materials, shaders, textures and sprites, a plain stand-in of rendering: they keep what is set on them and nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Rendering objects here only hold state. A Material keeps colors and textures in dictionaries
    /// keyed by property name. A Renderer keeps its shared material array and, on the first read of
    /// materials, makes its own "(Instance)" copies; a later shared assignment drops those copies.
    /// Shader.Find caches one Shader per name. Texture2D.LoadImage takes its width and height from
    /// a PNG or JPEG header read by ImageSize, and Sprite.Create turns a normalized pivot into
    /// pixels, so a pivot of (0.5, 0.5) on a 64 by 32 rect gives (32, 16).
    /// </summary>
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        DXT1 = 10,
        DXT5 = 12,
        BGRA32 = 14,
        ETC_RGB4 = 34,
        ETC2_RGB = 45,
        ETC2_RGBA8 = 47
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Known = new Dictionary<string, Shader>();

        public Shader()
        {
        }

        // Every shader the game names is part of the stand-in's build: one Shader object per name.
        public static Shader Find(string name)
        {
            // Unity returns null for a shader that is not in the build; here any non-null name
            // gives a shader, created the first time that name is asked for.
            if (name == null)
            {
                return null;
            }
            lock (Known)
            {
                Shader shader;
                if (!Known.TryGetValue(name, out shader) || shader == null)
                {
                    shader = new Shader();
                    shader.name = name;
                    Known[name] = shader;
                }
                return shader;
            }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        // A copy, as Unity makes one.
        public Material(Material source)
        {
            if (source == null)
            {
                return;
            }
            name = source.name;
            shader = source.shader;
            foreach (var kv in source._textures)
            {
                _textures[kv.Key] = kv.Value;
            }
            foreach (var kv in source._colors)
            {
                _colors[kv.Key] = kv.Value;
            }
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetColor(string propertyName, Color value)
        {
            _colors[propertyName] = value;
        }

        public Color GetColor(string propertyName)
        {
            Color value;
            return _colors.TryGetValue(propertyName, out value) ? value : Color.white;
        }

        public void SetTexture(string propertyName, Texture value)
        {
            _textures[propertyName] = value;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture value;
            return _textures.TryGetValue(propertyName, out value) ? value : null;
        }
    }

    public class Renderer : Component
    {
        private Material[] _sharedMaterials;
        private Material[] _materials;
        private Bounds? _bounds;

        public bool enabled { get; set; } = true;

        // Nothing is drawn, so the bounds are a point at the object's position unless something sets them.
        public Bounds bounds
        {
            get { return _bounds ?? new Bounds(transform.position, Vector3.zero); }
            set { _bounds = value; }
        }

        public Material sharedMaterial
        {
            get { return _sharedMaterials != null && _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set
            {
                _sharedMaterials = new[] { value };
                _materials = null;
            }
        }

        public Material[] sharedMaterials
        {
            get { return _sharedMaterials != null ? (Material[])_sharedMaterials.Clone() : new Material[0]; }
            set
            {
                _sharedMaterials = value != null ? (Material[])value.Clone() : null;
                _materials = null;
            }
        }

        // As in Unity: the first read makes this renderer's own copies ("<name> (Instance)") of its shared materials; a
        // renderer without one gets a blank material.
        public Material[] materials
        {
            get
            {
                if (_materials == null)
                {
                    var shared = _sharedMaterials;
                    if (shared == null || shared.Length == 0)
                    {
                        shared = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } };
                    }
                    _materials = new Material[shared.Length];
                    for (var i = 0; i < shared.Length; i++)
                    {
                        _materials[i] = new Material(shared[i]);
                        _materials[i].name = (shared[i] != null ? shared[i].name : string.Empty) + " (Instance)";
                    }
                }
                return (Material[])_materials.Clone();
            }
            set
            {
                _materials = value != null ? (Material[])value.Clone() : null;
                _sharedMaterials = _materials;
            }
        }

        public Material material
        {
            get
            {
                var all = materials;
                return all.Length > 0 ? all[0] : null;
            }
            set
            {
                var all = materials;
                if (all.Length == 0)
                {
                    all = new Material[1];
                }
                all[0] = value;
                _materials = all;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Texture : Object
    {
        public Texture()
        {
        }

        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D()
        {
            width = 2;
            height = 2;
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        // The image file's bytes, kept as they were loaded.
        public byte[] encodedImage { get; private set; }

        // As in Unity: a PNG or JPEG takes that image's size and answers true; other data answers false.
        public bool LoadImage(byte[] data)
        {
            int w;
            int h;
            if (!ImageSize.TryRead(data, out w, out h))
            {
                return false;
            }
            width = w;
            height = h;
            encodedImage = data;
            return true;
        }
    }

    public class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            var sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.pixelsPerUnit = pixelsPerUnit;
            if (texture != null)
            {
                sprite.name = texture.name;
            }
            return sprite;
        }
    }

    // Reads the pixel size from the header of a PNG or JPEG file.
    internal static class ImageSize
    {
        public static bool TryRead(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (data == null)
            {
                return false;
            }
            // PNG: signature, then the IHDR chunk with width and height (big-endian).
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
            {
                width = BigEndian(data, 16);
                height = BigEndian(data, 20);
                return width > 0 && height > 0;
            }
            // JPEG: walk the markers to the start-of-frame.
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                var i = 2;
                while (i + 9 < data.Length)
                {
                    if (data[i] != 0xFF)
                    {
                        i++;
                        continue;
                    }
                    var marker = data[i + 1];
                    if (marker == 0xFF)
                    {
                        i++;
                        continue;
                    }
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                    {
                        i += 2;
                        continue;
                    }
                    var length = (data[i + 2] << 8) | data[i + 3];
                    var isFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (isFrame)
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        return width > 0 && height > 0;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }

        private static int BigEndian(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }
    }
}
