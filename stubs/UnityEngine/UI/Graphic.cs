// Part of the Unity engine stand-in: UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text); they keep what is set, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material _defaultGraphicMaterial;
        private Material _material;
        private Color _color = Color.white;

        public static Material defaultGraphicMaterial
        {
            get
            {
                // Unity instead returns Canvas.GetDefaultCanvasMaterial(); here the default is a
                // new material with no shader.
                if (_defaultGraphicMaterial == null)
                {
                    _defaultGraphicMaterial = new Material((Shader)null);
                    _defaultGraphicMaterial.name = "Default UI Material";
                }
                return _defaultGraphicMaterial;
            }
        }

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        // As in Unity: reading gives the default UI material when none is set; setting null goes back to it.
        public virtual Material material
        {
            get { return _material != null ? _material : defaultGraphicMaterial; }
            set { _material = value; }
        }

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get; set; }
        public Type type { get; set; }
        public bool preserveAspect { get; set; }

        // Clamped to [0, 1] as in Unity.
        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp(value, 0f, 1f); }
        }

        public Texture mainTexture
        {
            // Unity reads overrideSprite first and, with no sprite, falls back to the material's
            // main texture or a white texture; this stub gives null.
            get { return sprite != null ? sprite.texture : null; }
        }
    }

    public class Text : MaskableGraphic
    {
        private string _text = string.Empty;

        // As in Unity, setting null shows an empty text.
        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; } = FontStyle.Normal;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
    }
}
