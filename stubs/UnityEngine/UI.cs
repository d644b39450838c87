// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events)
// and for TextMesh Pro's text (TMPro): texts, images, buttons whose clicks call the methods a view
// binds, events, and pointer clicks.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        /// Calls bound in a view: a method name on an object; the first component with that method runs it.
        internal List<(GameObject target, string method)> persistent = new List<(GameObject, string)>();
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void AddPersistent(GameObject target, string method) => persistent.Add((target, method));

        public void Invoke()
        {
            foreach (var (target, method) in persistent.ToList())
                if (target) target.comps.FirstOrDefault(c => Engine.Call(c, method));
            foreach (var l in listeners.ToList()) Engine.Guard(() => l());
        }

        internal UnityEvent CloneFor(Dictionary<Object, Object> map)
        {
            var e = (UnityEvent)System.Activator.CreateInstance(GetType(), true);
            e.persistent = persistent.Select(p => (map.TryGetValue(p.target, out var m) ? (GameObject)m : p.target, p.method)).ToList();
            return e;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }
        public InputButton button = InputButton.Left;
    }

    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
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
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        /// <summary>
        /// Does nothing here; in Unity it makes this the EventSystem's selected object.
        /// </summary>
        public void Select() { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable && eventData.button == PointerEventData.InputButton.Left) onClick.Invoke();
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}
