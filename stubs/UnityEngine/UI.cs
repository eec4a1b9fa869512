// Stand-in for Unity's UI module (UnityEngine.UI and the Canvas types): components hold their state and raise
// their events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal }

    public class Font : Object { }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float alphaField = 1f;
        public float alpha { get => alphaField; set => alphaField = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
    }

    [Serializable]
    public class RectOffset
    {
        public int top { get; set; }
        public int bottom { get; set; }
    }

    /// <summary>Screen space is taken as the canvas plane (an overlay canvas): world x and y are screen pixels.</summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            float z = rect != null ? rect.position.z : 0f;
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, z);
            return true;
        }
        /// <summary>
        /// The camera is ignored; Unity projects through it when one is given.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);
    }
}

namespace UnityEngine.UI
{
    // ---- graphics ----------------------------------------------------------------------------
    public abstract class Graphic : UIBehaviour
    {
        Color colorField = Color.white;
        bool raycastTargetField = true;
        public Color color { get => colorField; set => colorField = value; }
        public bool raycastTarget { get => raycastTargetField; set => raycastTargetField = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string textField = "";
        Font fontField;
        int fontSizeField = 14;
        FontStyle fontStyleField;
        TextAnchor alignmentField;
        int resizeTextMaxSizeField = 40;
        int resizeTextMinSizeField = 10;
        bool alignByGeometryField;

        public string text { get => textField; set => textField = value ?? ""; }
        public Font font { get => fontField; set => fontField = value; }
        public int fontSize { get => fontSizeField; set => fontSizeField = value; }
        public FontStyle fontStyle { get => fontStyleField; set => fontStyleField = value; }
        public TextAnchor alignment { get => alignmentField; set => alignmentField = value; }
        public int resizeTextMaxSize { get => resizeTextMaxSizeField; set => resizeTextMaxSizeField = value; }
        public int resizeTextMinSize { get => resizeTextMinSizeField; set => resizeTextMinSizeField = value; }
        public bool alignByGeometry { get => alignByGeometryField; set => alignByGeometryField = value; }

        // Nothing is laid out: sizes are estimated from the text's length and the font size.
        float CharWidth => fontSizeField * 0.55f;
        string[] Lines => textField.Split('\n');
        public float preferredWidth => Lines.Max(l => l.Length) * CharWidth;
        public float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int lines = Lines.Sum(l => width > 0 ? Math.Max(1, (int)Math.Ceiling(l.Length * CharWidth / width)) : 1);
                return lines * fontSizeField * 1.15f;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        Sprite spriteField;
        float fillAmountField = 1f;
        bool preserveAspectField;

        public Sprite sprite { get => spriteField; set => spriteField = value; }
        public float fillAmount { get => fillAmountField; set => fillAmountField = Mathf.Clamp01(value); }
        public bool preserveAspect { get => preserveAspectField; set => preserveAspectField = value; }
        /// <summary>Would size the rect to the sprite's pixels; nothing is drawn, so the rect is left as it is.</summary>
        public void SetNativeSize() { }
    }

    public class RawImage : MaskableGraphic
    {
        Texture textureField;
        /// <summary>A scene's raw image shows its art; a blank texture stands in for it.</summary>
        public Texture texture
        {
            get
            {
                // Unity gives null for an unset texture; here a placeholder object gets a 2x2
                // texture named after the object.
                if (Object.IsNull(textureField) && gameObject.isPlaceholder) textureField = new Texture2D(2, 2) { name = name };
                return textureField;
            }
            set => textureField = value;
        }
    }

    // ---- selectables -------------------------------------------------------------------------
    public class Selectable : UIBehaviour
    {
        bool interactableField = true;
        public bool interactable { get => interactableField; set => interactableField = value; }

        /// <summary>Interactable, and no CanvasGroup above it blocks interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!interactableField) return false;
            // Every enabled CanvasGroup up the chain counts; Unity stops climbing at a group with
            // ignoreParentGroups, which this stub lacks.
            for (Transform t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent onClickField = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => onClickField; set => onClickField = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // The event data is ignored, so any pointer button clicks; Unity's Button acts only on
            // the left button.
            if (isActiveAndEnabled && IsInteractable()) onClickField.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool isOnField;
        ToggleGroup groupField;
        ToggleEvent onValueChangedField = new ToggleEvent();
        public ToggleEvent onValueChanged { get => onValueChangedField; set => onValueChangedField = value; }

        public bool isOn
        {
            get => isOnField;
            set
            {
                bool was = isOnField;
                if (was == value) return;
                isOnField = value;
                // In a group, turning one on turns the others off; the last one cannot go off unless allowSwitchOff.
                var g = groupField;
                if (!Object.IsNull(g) && g.isActiveAndEnabled && isActiveAndEnabled
                    && (isOnField || (!g.AnyTogglesOn() && !g.allowSwitchOff)))
                {
                    isOnField = true;
                    g.NotifyToggleOn(this);
                }
                if (isOnField != was) onValueChangedField.Invoke(isOnField);
            }
        }

        public ToggleGroup group
        {
            get => groupField;
            set
            {
                if (!Object.IsNull(groupField)) groupField.toggles.Remove(this);
                groupField = value;
                if (Object.IsNull(value)) return;
                if (!value.toggles.Contains(this)) value.toggles.Add(this);
                if (isOnField && isActiveAndEnabled) value.NotifyToggleOn(this);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // As with Button, the pointer button is not checked, unlike Unity, which toggles only
            // on a left click.
            if (isActiveAndEnabled && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        bool allowSwitchOffField;
        internal List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get => allowSwitchOffField; set => allowSwitchOffField = value; }

        internal bool AnyTogglesOn() => toggles.Any(t => !Object.IsNull(t) && t.isOn);

        internal void NotifyToggleOn(Toggle on)
        {
            foreach (var t in toggles.ToArray())
                if (t != on && !Object.IsNull(t)) t.isOn = false;
        }
    }

    public class InputField : Selectable
    {
        string textField = "";
        Graphic placeholderField;
        bool focused;

        public bool isFocused => focused;
        public string text { get => textField; set => textField = value ?? ""; }

        /// <summary>A scene's input field has its placeholder label; a blank one stands in for it.</summary>
        public Graphic placeholder
        {
            get
            {
                // Unity returns null when no placeholder is assigned; a placeholder object here
                // gets a blank Text child named Placeholder.
                if (Object.IsNull(placeholderField) && gameObject.isPlaceholder)
                    placeholderField = (Graphic)Placeholders.BlankChild(transform, "Placeholder", typeof(Text));
                return placeholderField;
            }
            set => placeholderField = value;
        }

        /// <summary>Gives the field the keyboard focus (the host's typing uses it).</summary>
        public void ActivateInputField() => focused = true;
        /// <summary>Ends the edit: the focus goes.</summary>
        public void DeactivateInputField() => focused = false;
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        public class OptionData
        {
            public string text { get; set; }
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        List<OptionData> optionsField = new List<OptionData>();
        int valueField;
        Text captionTextField;
        DropdownEvent onValueChangedField = new DropdownEvent();

        public DropdownEvent onValueChanged { get => onValueChangedField; set => onValueChangedField = value; }

        /// <summary>A scene's dropdown has its caption label; a blank one stands in for it.</summary>
        public Text captionText
        {
            get
            {
                // Unity returns null for an unassigned caption; a placeholder object here gets a
                // blank Text child named Label, which RefreshShownValue then writes to.
                if (Object.IsNull(captionTextField) && gameObject.isPlaceholder)
                    captionTextField = (Text)Placeholders.BlankChild(transform, "Label", typeof(Text));
                return captionTextField;
            }
            set => captionTextField = value;
        }

        /// <summary>Selecting an option raises onValueChanged; with no options the value stays.</summary>
        public int value
        {
            get => valueField;
            set
            {
                if (optionsField.Count == 0) return;
                value = Mathf.Clamp(value, 0, optionsField.Count - 1);
                if (value == valueField) return;
                valueField = value;
                RefreshShownValue();
                onValueChangedField.Invoke(valueField);
            }
        }

        public void AddOptions(List<string> options) { optionsField.AddRange(options.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<OptionData> options) { optionsField.AddRange(options); RefreshShownValue(); }
        public void ClearOptions() { optionsField.Clear(); valueField = 0; RefreshShownValue(); }
        /// <summary>Closes the option list; nothing is drawn.</summary>
        public void Hide() { }

        void RefreshShownValue()
        {
            var caption = captionText;
            if (Object.IsNull(caption)) return;
            caption.text = valueField < optionsField.Count ? optionsField[valueField].text : "";
        }
    }

    // ---- scrolling ---------------------------------------------------------------------------
    /// <summary>The view is this object's own rect; the content moves inside it.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        RectTransform contentField;
        bool horizontalField = true, verticalField = true;
        Vector2 velocityField;
        ScrollRectEvent onValueChangedField = new ScrollRectEvent();

        public ScrollRectEvent onValueChanged { get => onValueChangedField; set => onValueChangedField = value; }
        public bool horizontal { get => horizontalField; set => horizontalField = value; }
        public bool vertical { get => verticalField; set => verticalField = value; }
        /// <summary>Drags move the content directly, with no inertia: the velocity stays as set.</summary>
        public Vector2 velocity { get => velocityField; set => velocityField = value; }

        /// <summary>A scene's scroll view has its content (a prefab's "Content" child); a blank one stands in for it.</summary>
        public RectTransform content
        {
            get
            {
                // With no content set, Unity returns null; a placeholder object here takes its
                // Content child, or a blank one.
                if (Object.IsNull(contentField) && gameObject.isPlaceholder)
                    contentField = (RectTransform)(transform.FindExisting("Content") ?? Placeholders.BlankChild(transform, "Content", null));
                return contentField;
            }
            set => contentField = value;
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalized(0, value.x); SetNormalized(1, value.y); }
        }
        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(0, value); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(1, value); }

        // The content's rect and the view's rect, in the view's space, along one axis.
        bool Bounds(int axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize)
        {
            contentMin = contentSize = viewMin = viewSize = 0f;
            var c = content;
            if (Object.IsNull(c)) return false;
            Rect cr = c.rect, vr = ((RectTransform)transform).rect;
            contentMin = c.localPosition[axis] + cr.min[axis];
            contentSize = cr.size[axis];
            viewMin = vr.min[axis];
            viewSize = vr.size[axis];
            return true;
        }

        float GetNormalized(int axis)
        {
            if (!Bounds(axis, out float cMin, out float cSize, out float vMin, out float vSize)) return 0f;
            if (cSize <= vSize) return vMin > cMin ? 1f : 0f;
            return (vMin - cMin) / (cSize - vSize);
        }

        void SetNormalized(int axis, float value)
        {
            if (!Bounds(axis, out float cMin, out float cSize, out float vMin, out float vSize)) return;
            float offset = vMin - value * (cSize - vSize) - cMin;
            if (Mathf.Abs(offset) < 0.01f) return;
            Vector2 p = content.anchoredPosition;
            p[axis] += offset;
            Move(p);
        }

        void Move(Vector2 anchored)
        {
            if (content.anchoredPosition == anchored) return;
            content.anchoredPosition = anchored;
            // onValueChanged fires within the move; Unity raises it in LateUpdate once the
            // position has changed.
            onValueChangedField.Invoke(normalizedPosition);
        }

        public virtual void OnBeginDrag(PointerEventData eventData) => velocityField = Vector2.zero;

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData == null || Object.IsNull(content) || !isActiveAndEnabled) return;
            // The content follows the delta with no bound. Unity's default elastic movement pulls
            // content back inside the view, and its drag also ignores all but the left button.
            Vector2 p = content.anchoredPosition;
            if (horizontalField) p.x += eventData.delta.x;
            if (verticalField) p.y += eventData.delta.y;
            Move(p);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    // ---- layout ------------------------------------------------------------------------------
    /// <summary>Nothing is laid out: the layout components hold their values.</summary>
    public class LayoutElement : UIBehaviour
    {
        bool ignoreLayoutField;
        float preferredWidthField = -1f, preferredHeightField = -1f;
        public bool ignoreLayout { get => ignoreLayoutField; set => ignoreLayoutField = value; }
        public float preferredWidth { get => preferredWidthField; set => preferredWidthField = value; }
        public float preferredHeight { get => preferredHeightField; set => preferredHeightField = value; }
    }

    public class ContentSizeFitter : UIBehaviour { }

    public class AspectRatioFitter : UIBehaviour
    {
        float aspectRatioField = 1f;
        public float aspectRatio { get => aspectRatioField; set => aspectRatioField = value; }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        RectOffset paddingField = new RectOffset();
        public RectOffset padding { get => paddingField; set => paddingField = value; }
    }

    public class GridLayoutGroup : LayoutGroup { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        float spacingField;
        public float spacing { get => spacingField; set => spacingField = value; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public static class LayoutRebuilder
    {
        /// <summary>Nothing is laid out, so there is nothing to rebuild.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    // ---- others ------------------------------------------------------------------------------
    public class GraphicRaycaster : UIBehaviour { }
    public class Mask : UIBehaviour { }
}
