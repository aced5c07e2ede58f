// Stand-in for TextMeshPro (TMPro): text components that hold their values; nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A font asset; art, so a blank object.</summary>
    public class TMP_FontAsset : ScriptableObject { }

    /// <summary>A text graphic: holds its text, colour (from Graphic), font and size.</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        public TMP_FontAsset font;
        public float fontSize = 36;

        public string text { get => m_text; set => m_text = value ?? ""; }

        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }

        /// <summary>The height the text needs: its lines, wrapped at the rect's width, times the
        /// line height, taking an average glyph as half the font size wide.</summary>
        public float preferredHeight
        {
            get
            {
                if (m_text.Length == 0) return 0;
                var rt = rectTransform;
                float width = rt != null ? rt.rect.width : 0;
                int perLine = width > 0 ? Math.Max(1, (int)(width / (fontSize * 0.5f))) : 0, lines = 0;
                foreach (var line in m_text.Split('\n'))
                    lines += perLine > 0 ? Math.Max(1, (line.Length + perLine - 1) / perLine) : 1;
                return lines * fontSize * 1.2f;
            }
        }
    }

    /// <summary>A text on a canvas.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>A text in the world.</summary>
    public class TextMeshPro : TMP_Text { }
}
