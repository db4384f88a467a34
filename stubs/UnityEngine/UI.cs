/*
 * Stand-in for the Unity engine's UI, events and scenes: UnityEngine.UI (Graphic, Image, Text,
 * Selectable, Button, Slider, InputField, ScrollRect), UnityEngine.Events (UnityEvent and its
 * listeners), UnityEngine.EventSystems (EventSystem, EventTrigger, pointer and drag handlers) and
 * UnityEngine.SceneManagement (SceneManager over the scenes the host registered). Nothing is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// Listeners in the order they were added; Invoke calls a snapshot, so a listener may remove itself.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        protected List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate call) => listeners.Add(call);
        protected void Remove(Delegate call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        protected IEnumerable<T> Calls<T>() => listeners.ToList().Cast<T>();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (var call in Calls<UnityAction>())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in Calls<UnityAction<T0>>())
            {
                call(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var call in Calls<UnityAction<T0, T1>>())
            {
                call(arg0, arg1);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;

        /// <summary>
        /// Here current is found with FindObjectOfType on first read and then cached, whereas Unity
        /// sets it when an EventSystem is enabled.
        /// </summary>
        public static EventSystem current => _current != null ? _current : _current = FindObjectOfType<EventSystem>();

        private GameObject _selected;

        /// <summary>
        /// This stub only stores the object, while Unity's EventSystem also sends deselect and
        /// select events to the old and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            _selected = selected;
        }
    }

    /// <summary>Pointer callbacks set in a scene; here it is only a component to switch on and off.</summary>
    public class EventTrigger : MonoBehaviour
    {
    }

    public class PointerEventData
    {
        /// <summary>
        /// The event system argument is ignored here, whereas Unity's PointerEventData keeps it.
        /// </summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        public float preferredWidth => sprite == null ? 0 : sprite.rect.width;
        public float preferredHeight => sprite == null ? 0 : sprite.rect.height;

        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null)
            {
                rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
            }
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;

        public Image image
        {
            get => targetGraphic as Image;
            set => targetGraphic = value;
        }

        public virtual void Select()
        {
            EventSystem.current?.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Host: a click as the UI delivers it, ignored when the button can't be used or a canvas group above
        /// it blocks no raycasts or isn't interactable.
        /// </summary>
        public void Click()
        {
            if (IsActive() && interactable && GetComponentsInParent<CanvasGroup>().All(g => g.blocksRaycasts && g.interactable))
            {
                onClick.Invoke();
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : Events.UnityEvent<float>
        {
        }

        /// <summary>
        /// Changing minValue or maxValue here does not re-clamp value, unlike Unity's Slider, whose
        /// setters do.
        /// </summary>
        public float minValue;
        public float maxValue = 1;
        public SliderEvent onValueChanged = new SliderEvent();
        private float _value;

        public float value
        {
            get => _value;
            set
            {
                var clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped != _value)
                {
                    _value = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }
    }

    public class InputField : Selectable
    {
        public Text textComponent;
        private string _text = "";

        public string text
        {
            get => _text;
            set
            {
                // Setting text here raises no value-changed event and applies no character limit
                // or validation, unlike Unity's InputField.
                _text = value ?? "";
                if (textComponent != null)
                {
                    textComponent.text = _text;
                }
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        /// <summary>
        /// A plain field that moves no content, whereas Unity's property scrolls the content when
        /// set.
        /// </summary>
        public Vector2 normalizedPosition;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal readonly int handle;

        internal Scene(int handle)
        {
            this.handle = handle;
            buildIndex = -1;
            name = "";
        }

        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    /// <summary>Loads the host's registered scenes at the end of the frame; Single mode only.</summary>
    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => Host.ActiveScene;

        public static void LoadScene(int sceneBuildIndex) => Host.QueueLoad(sceneBuildIndex, null).progress = 0.9f;

        public static void LoadScene(string sceneName) => Host.QueueLoad(-1, sceneName).progress = 0.9f;

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Host.QueueLoad(sceneBuildIndex, null);

        public static AsyncOperation LoadSceneAsync(string sceneName) => Host.QueueLoad(-1, sceneName);

        internal static void RaiseSceneLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);

        internal static void ClearSceneLoaded() => sceneLoaded = null;
    }
}
