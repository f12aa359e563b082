// Stands in for UnityEngine.UI: the state that the scripts set and read on images, buttons and layouts.
// There is no drawing; the console shows the texts and buttons.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color32(255, 255, 255, 255),
                    highlightedColor = new Color32(245, 245, 245, 255),
                    pressedColor = new Color32(200, 200, 200, 255),
                    selectedColor = new Color32(245, 245, 245, 255),
                    disabledColor = new Color32(200, 200, 200, 128),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public Graphic targetGraphic;

        // A selectable takes input when it and every CanvasGroup above it (up to one that ignores its parents) are interactable.
        public bool IsInteractable()
        {
            if (!interactable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable)
                    return false;
                if (group != null && group.ignoreParentGroups)
                    break;
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class LayoutElement : Behaviour
    {
        public float preferredWidth = -1, preferredHeight = -1;
    }

    public class LayoutGroup : Behaviour
    {
        /// <summary>
        /// Adds up the heights of the active children and the spacing between them, using a
        /// LayoutElement's preferredHeight when it is set and otherwise the sizeDelta; Unity also
        /// adds padding and, in a HorizontalLayoutGroup, takes the tallest child instead of the
        /// sum.
        /// </summary>
        public float preferredHeight
        {
            get
            {
                float height = 0;
                int count = 0;
                foreach (Transform child in transform)
                    if (child.gameObject.activeSelf)
                    {
                        LayoutElement element = child.GetComponent<LayoutElement>();
                        height += element != null && element.preferredHeight >= 0 ? element.preferredHeight : ((RectTransform)child).sizeDelta.y;
                        count++;
                    }
                return height + Math.Max(0, count - 1) * Spacing();
            }
        }

        protected virtual float Spacing() { return 0; }
    }

    public class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        protected override float Spacing() { return spacing; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    /// <summary>
    /// Only stores the ratio; unlike Unity, nothing here resizes the RectTransform.
    /// </summary>
    public class AspectRatioFitter : Behaviour
    {
        public float aspectRatio = 1f;
    }
}
