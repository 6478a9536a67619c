// Stand-in for UnityEngine.UI (uGUI) plus UnityEngine.Canvas, CanvasGroup and TextAnchor: components that keep the
// state the game sets and reads and raise the same events as Unity; nothing is drawn, layout is a plain estimate.
using System;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Only two of Unity's nine anchors exist, and MiddleCenter has the value 1 here, whereas Unity
    /// numbers it 4, so cast or stored numbers differ.
    /// </summary>
    public enum TextAnchor { UpperLeft, MiddleCenter }

    /// <summary>
    /// Empty here; Unity's Canvas carries render mode, sorting and scale settings.
    /// </summary>
    public sealed class Canvas : Behaviour { }

    /// <summary>
    /// There is no blocksRaycasts or ignoreParentGroups, so Selectable.IsInteractable checks every
    /// enclosing group, where Unity stops climbing at a group that ignores parent groups.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Color m_Color = new Color(1f, 1f, 1f, 1f);
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        private string m_Text = string.Empty;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public Font font { get; set; }
        public int fontSize = 14;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public float lineSpacing = 1f;
        public bool supportRichText = true;

        private static readonly Regex s_Tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

        // Estimate: each line of the text wraps at the rect's width; a full-width (CJK) glyph is fontSize wide, any
        // other 0.55 * fontSize; a line is 1.15 * fontSize * lineSpacing high.
        public virtual float preferredHeight
        {
            get
            {
                string s = supportRichText ? s_Tags.Replace(m_Text, "") : m_Text;
                if (s.Length == 0) return 0f;
                RectTransform rt = rectTransform;
                float width = rt != null ? rt.rect.width : 0f;
                if (width <= 0f && rt != null) width = rt.sizeDelta.x;
                float size = fontSize > 0 ? fontSize : 14;
                int lines = 0;
                foreach (string line in s.Split('\n'))
                {
                    float x = 0f;
                    lines++;
                    foreach (char c in line)
                    {
                        float w = c >= 0x2E80 ? size : size * 0.55f;
                        if (width > 0f && x > 0f && x + w > width) { lines++; x = 0f; }
                        x += w;
                    }
                }
                return lines * size * 1.15f * lineSpacing;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public bool preserveAspect;

        // Size of the sprite in pixels (Unity's ratio of 100 pixels per unit on both sides); a placeholder sprite
        // without size leaves the rect as it is.
        public virtual void SetNativeSize()
        {
            if (sprite == null || rectTransform == null) return;
            Rect r = sprite.rect;
            if (r.width <= 0f || r.height <= 0f) return;
            rectTransform.sizeDelta = new Vector2(r.width, r.height);
        }
    }

    /// <summary>
    /// Only fadeDuration exists, and a Selectable's colors start with 0 here rather than Unity's
    /// default block of 0.1 seconds with its normal, highlighted, pressed and disabled tints.
    /// </summary>
    [Serializable]
    public struct ColorBlock
    {
        public float fadeDuration;
    }

    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler
    {
        private bool m_Interactable = true;
        private Graphic m_TargetGraphic;
        public ColorBlock colors;

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                m_Interactable = value;
                var es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }

        // The editor points targetGraphic at the Graphic on the same object; here that is the default until set.
        public Graphic targetGraphic
        {
            get { return m_TargetGraphic != null ? m_TargetGraphic : GetComponent<Graphic>(); }
            set { m_TargetGraphic = value; }
        }

        public Image image { get { return targetGraphic as Image; } set { m_TargetGraphic = value; } }

        // False when this or an enclosing CanvasGroup is not interactable.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
            }
            return true;
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            var es = EventSystem.current;
            // Any pointer button selects here; Unity's Selectable ignores a press that is not the
            // left button.
            if (IsInteractable() && es != null) es.SetSelectedGameObject(gameObject, eventData);
        }

        // Automatic navigation: the nearest interactable Selectable in the move's direction, judged by position.
        public virtual void OnMove(AxisEventData eventData)
        {
            float dx = 0f, dy = 0f;
            switch (eventData.moveDir)
            {
                case MoveDirection.Left: dx = -1f; break;
                case MoveDirection.Right: dx = 1f; break;
                case MoveDirection.Up: dy = 1f; break;
                case MoveDirection.Down: dy = -1f; break;
                default: return;
            }
            Selectable next = FindSelectable(dx, dy);
            if (next != null && next.IsActive()) eventData.selectedObject = next.gameObject;
        }

        private Selectable FindSelectable(float dx, float dy)
        {
            Vector3 p = transform.position;
            Selectable best = null;
            float bestScore = 0f;
            foreach (var s in FindObjectsOfType<Selectable>())
            {
                if (s == this || !s.IsActive() || !s.IsInteractable()) continue;
                Vector3 q = s.transform.position;
                float vx = q.x - p.x, vy = q.y - p.y;
                float dot = vx * dx + vy * dy;
                if (dot <= 0f) continue;
                float score = dot / (vx * vx + vy * vy);
                if (score > bestScore) { bestScore = score; best = s; }
            }
            return best;
        }

        // The value of a Slider or Scrollbar: clamped to 0..1, reported when it changes.
        private protected static void SetValue(ref float field, float input, UnityEvent<float> changed)
        {
            float v = Math.Clamp(input, 0f, 1f);
            if (field == v) return;
            field = v;
            changed.Invoke(v);
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        private void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        /// <summary>
        /// Any pointer button presses the button here, as any button flips a Toggle, while Unity's
        /// Button and Toggle react to a left click only.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        private void InternalToggle() { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnPointerClick(PointerEventData eventData) { InternalToggle(); }
        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        private float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        // The range is Unity's default 0..1.
        public virtual float value { get { return m_Value; } set { SetValue(ref m_Value, value, onValueChanged); } }

        // A horizontal (left to right) slider steps its value by a tenth on Left/Right and navigates on Up/Down, as in Unity.
        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable() || (eventData.moveDir != MoveDirection.Left && eventData.moveDir != MoveDirection.Right))
            {
                base.OnMove(eventData);
                return;
            }
            value += eventData.moveDir == MoveDirection.Right ? 0.1f : -0.1f;
        }
    }

    /// <summary>
    /// Left and Right moves only navigate here, whereas Unity's Scrollbar steps its value along its
    /// axis.
    /// </summary>
    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        private float m_Value, m_Size = 0.2f;
        public ScrollEvent onValueChanged = new ScrollEvent();

        public float value { get { return m_Value; } set { SetValue(ref m_Value, value, onValueChanged); } }
        public float size { get { return m_Size; } set { m_Size = Math.Clamp(value, 0f, 1f); } }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Elastic, Clamped }

        /// <summary>
        /// Setting a normalized position stores the number only and never moves content, unlike
        /// Unity, which moves content and reads the position back from content and viewport bounds.
        /// </summary>
        public RectTransform content { get; set; }
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        // Content starts at its top-left: vertical 1 (top), horizontal 0 (left).
        private float m_H = 0f, m_V = 1f;

        // Outside 0..1 the content is scrolled past its ends (Elastic springs back in Unity; Clamped never goes there).
        public float horizontalNormalizedPosition { get { return m_H; } set { m_H = Limit(value); } }
        public float verticalNormalizedPosition { get { return m_V; } set { m_V = Limit(value); } }

        private float Limit(float v) { return movementType == MovementType.Clamped ? Math.Clamp(v, 0f, 1f) : v; }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        private string m_Text = string.Empty;
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (m_Text == v) return;
                m_Text = v;
                onValueChanged.Invoke(m_Text);
            }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained }

        public FitMode horizontalFit = FitMode.Unconstrained;
        public FitMode verticalFit = FitMode.Unconstrained;

        // Nothing sets a fit, so there is no size to change.
        public virtual void SetLayoutVertical() { }
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
    }

    public class Outline : Shadow { }
}
