// Stands in for TextMesh Pro: texts, input fields and the links inside texts (read from <link=...> tags).
// There is no drawing: sizes are estimated from the text.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        internal string id, linkText;
        public string GetLinkID() { return id; }
        public string GetLinkText() { return linkText; }
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public int linkCount { get { return linkInfo.Length; } }
    }

    public class TMP_Text : Graphic
    {
        static readonly Regex linkTag = new Regex("<link=\"?([^\">]*)\"?>(.*?)</link>", RegexOptions.Singleline);
        static readonly Regex anyTag = new Regex("<[^>]*>");

        [SerializeField] string m_text = "";

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                var links = new List<TMP_LinkInfo>();
                foreach (Match m in linkTag.Matches(m_text))
                    links.Add(new TMP_LinkInfo { id = m.Groups[1].Value, linkText = anyTag.Replace(m.Groups[2].Value, "") });
                return new TMP_TextInfo { linkInfo = links.ToArray() };
            }
        }

        // The text as shown: rich-text tags removed, a sprite shown as its name.
        public string GetParsedText()
        {
            string shown = Regex.Replace(m_text, "<sprite=\"?([^\" >]*)\"?[^>]*>", "($1)");
            return anyTag.Replace(shown, "");
        }

        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in GetParsedText().Split('\n'))
                    longest = Math.Max(longest, line.Length);
                return longest * 9f;
            }
        }

        public float preferredHeight { get { return GetParsedText().Split('\n').Length * 24f; } }

        /// <summary>
        /// The body is empty here; TextMesh Pro rebuilds the mesh and textInfo, which this stub
        /// rebuilds from the text on every read.
        /// </summary>
        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? "";
                if (newText == m_Text)
                    return;
                m_Text = newText;
                onValueChanged.Invoke(newText);
            }
        }
    }

    public static class TMP_TextUtilities
    {
        // The link the console clicks: there is no pointer over the texts.
        static TMP_Text clickedText;
        static int clickedLink = -1;

        public static void ClickLink(TMP_Text text, int index)
        {
            clickedText = text;
            clickedLink = index;
        }

        public static bool IsIntersectingRectTransform(RectTransform rectTransform, Vector2 position, Camera camera)
        {
            // The position and camera are ignored, and only the last clicked text counts; TextMesh
            // Pro tests whether the point falls inside the rectangle.
            return clickedText != null && clickedText.rectTransform == rectTransform;
        }

        public static int FindIntersectingLink(TMP_Text text, Vector2 position, Camera camera)
        {
            return text == clickedText && clickedLink < text.textInfo.linkCount ? clickedLink : -1;
        }
    }
}
