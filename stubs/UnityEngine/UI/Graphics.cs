// Stand-in for UnityEngine.UI graphics and selectables (Unity UI): Graphic, Image, Text, Button, Toggle hold their values;
// nothing is drawn. Clicks from the EventSystem host hooks invoke Button and Toggle as in Unity.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultUIMaterial;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        // Without a material of its own a graphic uses the shared default UI material.
        public virtual Material material
        {
            get
            {
                if (m_Material != null) return m_Material;
                if (defaultUIMaterial == null) defaultUIMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                return defaultUIMaterial;
            }
            set { m_Material = value; }
        }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer r = GetComponent<CanvasRenderer>();
                return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        /// <summary>
        /// Unity marks the vertices dirty and queues the graphic for a mesh rebuild. This stub's
        /// empty body does nothing, so callers such as Shadow's setters cause no rebuild.
        /// </summary>
        public virtual void SetVerticesDirty() { }

        // Fades the renderer's alpha (not the colour), here at once.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.SetAlpha(alpha);
        }

        // The graphic's own mesh: one quad over its rect in its colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin, 0f), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax, 0f), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax, 0f), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin, 0f), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] bool m_FillClockwise = true;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; } }
    }

    // What a text renderer would report about the laid-out text: one glyph per character that is not white space.
    public class TextGenerator
    {
        readonly Text owner;

        internal TextGenerator(Text owner) { this.owner = owner; }

        public int characterCountVisible
        {
            get
            {
                int n = 0;
                foreach (char ch in owner.text ?? "") if (!char.IsWhiteSpace(ch)) n++;
                return n;
            }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] int m_MaxSize = 40;
        TextGenerator generator;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public int resizeTextMaxSize { get { return m_MaxSize; } set { m_MaxSize = value; } }
        public TextGenerator cachedTextGenerator { get { return generator ?? (generator = new TextGenerator(this)); } }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        // Interactable unless an enabled CanvasGroup above (up to one that ignores its parents) forbids interaction.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Unity's Button reacts only to the left mouse button. This stub ignores eventData, so
            // a click with any button invokes onClick while the button is active and interactable.
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        // Setting a new value tells the listeners.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Unity's Toggle also ignores clicks other than the left button, but this stub flips
            // isOn for any click. It also has no toggle group to keep sibling toggles in step.
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }
}
