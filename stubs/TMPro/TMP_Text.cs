// Stand-in for TextMesh Pro's TMPro.TMP_Text / TextMeshPro / TextMeshProUGUI / TMP_FontAsset / TextAlignmentOptions: plain holders of the text and its look; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft, Top, TopRight, TopJustified,
        Left, Center, Right, Justified,
        BottomLeft, Bottom, BottomRight, BottomJustified,
        MidlineLeft, Midline, MidlineRight, MidlineJustified
    }

    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        string _text = string.Empty;

        public string text { get { return _text; } set { _text = value ?? string.Empty; } }
        public TMP_FontAsset font { get; set; }
        public Material fontSharedMaterial { get; set; }
        public float fontSize { get; set; } = 36f;
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public bool enableAutoSizing { get; set; }
        public bool richText { get; set; } = true;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public Vector4 margin { get; set; }
        public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }

        /// <summary>Lays the text out again: here only its characters are sized (see SetArraySizes).</summary>
        public void ForceMeshUpdate(bool ignoreActiveState)
        {
            int[] chars = new int[_text.Length];
            for (int i = 0; i < chars.Length; i++) chars[i] = _text[i];
            SetArraySizes(chars);
        }

        /// <summary>Sizes the per-character buffers for a layout; returns the character count.</summary>
        protected virtual int SetArraySizes(int[] chars) { return chars.Length; }
    }

    /// <summary>A text drawn in the world by a renderer.</summary>
    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder { get; set; }
    }

    /// <summary>A text drawn on a canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }
}
