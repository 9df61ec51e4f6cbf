// Stand-in for UnityEngine.UI.Graphic / MaskableGraphic / Image / RawImage / Text: plain holders of what a UI element shows; nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        /// <summary>Nothing is drawn, so there is no mesh to rebuild.</summary>
        public virtual void SetVerticesDirty() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get { return _overrideSprite ?? sprite; } set { _overrideSprite = value; } }
        Sprite _overrideSprite;
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
        float _fillAmount = 1f;

        /// <summary>Sizes the rect to the sprite's pixels (at 100 pixels per unit of the canvas).</summary>
        public void SetNativeSize()
        {
            Sprite shown = overrideSprite;
            if (shown != null && rectTransform != null)
            {
                rectTransform.sizeDelta = shown.rect.size * (100f / shown.pixelsPerUnit);
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    /// <summary>What the last layout of a Text holds.</summary>
    public class TextGenerator
    {
        public int characterCountVisible { get; internal set; }
    }

    public class Text : MaskableGraphic
    {
        string _text = string.Empty;

        public string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
        public bool supportRichText { get; set; } = true;
        public TextAnchor alignment { get; set; }
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        /// <summary>Every character but white space counts as visible.</summary>
        public TextGenerator cachedTextGenerator
        {
            get
            {
                int visible = 0;
                foreach (char c in _text) if (!char.IsWhiteSpace(c)) visible++;
                return new TextGenerator { characterCountVisible = visible };
            }
        }

        /// <summary>An estimate: half the font size per character of the longest line.</summary>
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in _text.Split('\n')) longest = Math.Max(longest, line.Length);
                return longest * fontSize * 0.5f;
            }
        }
        /// <summary>An estimate: 1.2 times the font size per line.</summary>
        public float preferredHeight { get { return _text.Split('\n').Length * fontSize * 1.2f; } }
    }
}
