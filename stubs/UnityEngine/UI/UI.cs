// Stand-in for the Unity engine (UnityEngine.UI, Canvas, CanvasGroup, Camera): UI components that keep their values, no rendering.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        float fill = 1f;

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }

        /// <summary>
        /// Does nothing; Unity resizes the RectTransform to the sprite's pixel size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }

        // A Button made in the editor carries its Image; one is added when none is there.
        public Image image
        {
            get
            {
                if (targetGraphic == null)
                {
                    targetGraphic = GetComponent<Image>() ?? gameObject.AddComponent<Image>();
                }
                return targetGraphic as Image;
            }
            set { targetGraphic = value; }
        }

        /// <summary>
        /// Only the flag counts here; Unity also returns false when a parent CanvasGroup turns
        /// interaction off.
        /// </summary>
        public virtual bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// Any pointer button clicks here; Unity's Button ignores clicks that are not from the left
        /// button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool on;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on != value)
                {
                    on = value;
                    onValueChanged.Invoke(on);
                }
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float current;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;

        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v != current)
                {
                    current = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }

    // Nothing is laid out, so positions only hold what was set.
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        Vector2 position = new Vector2(0f, 1f);

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Vector2 normalizedPosition
        {
            get { return position; }
            set
            {
                if (position != value)
                {
                    position = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return position.x; }
            set { normalizedPosition = new Vector2(value, position.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return position.y; }
            set { normalizedPosition = new Vector2(position.x, value); }
        }

        public void StopMovement() { velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Camera : Behaviour
    {
        // The first enabled camera tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera[] all = FindObjectsOfType<Camera>();
                // Unlike here, Unity gives null when no enabled camera is tagged MainCamera, with
                // no fallback to another camera.
                Camera any = null;
                foreach (Camera c in all)
                {
                    if (!c.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                    any = any ?? c;
                }
                return any;
            }
        }

        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            // Divides by the whole screen and ignores rect; Unity maps to the camera's own pixel
            // rect.
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }
    }
}
