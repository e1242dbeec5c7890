// Stand-in for Unity's UI: UnityEvent, CanvasGroup, Button, Image, TextMeshPro's TextMeshProUGUI
// and the EventSystem, whose raycast finds no UI as there is no layout.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
                listener();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in listeners.ToArray())
                listener(arg0);
        }
    }
}

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;

        /// <summary>As Unity's Selectable: no CanvasGroup above it may forbid interaction.</summary>
        public bool IsInteractable()
        {
            // Every ancestor's CanvasGroup is checked, as this CanvasGroup has no
            // ignoreParentGroups, which in Unity stops the walk.
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable)
                    return false;
            }
            return interactable;
        }
    }

    public class Image : Behaviour
    {
        private float fill = 1f;
        public Sprite sprite;

        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public struct RaycastResult { }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
    }

    public class EventSystem : Behaviour
    {
        /// <summary>The scene's EventSystem.</summary>
        public static EventSystem current
        {
            get
            {
                List<EventSystem> systems = EngineHost.FindAll<EventSystem>();
                return systems.Count > 0 ? systems[0] : null;
            }
        }

        /// <summary>There is no layout, so no UI is ever under a point.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }
}
