// Stand-in for Unity's UnityEngine.EventSystems: the event data, the handler interfaces that src/ implements,
// and an EventSystem whose raycast hit-tests the rects of the active graphics (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        /// <summary>The first enabled EventSystem, or null when the scenes hold none.</summary>
        public static EventSystem current => systems.Count > 0 ? systems[0] : null;

        protected override void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        protected override void OnDisable() => systems.Remove(this);

        /// <summary>Every active raycast-target graphic whose rect holds the pointer's position (screen space taken
        /// as the canvas plane), front-most first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var corners = new Vector3[4];
            foreach (var scene in SceneManagement.SceneManager.LoadedScenes())
                foreach (var root in scene.GetRootGameObjects())
                    foreach (var g in root.GetComponentsInChildren<Graphic>())
                    {
                        if (!g.raycastTarget || !g.isActiveAndEnabled) continue;
                        g.rectTransform.GetWorldCorners(corners);
                        var r = new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
                        if (r.Contains(eventData.position)) raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
                    }
            raycastResults.Reverse();
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        /// <summary>Overlay canvases press with no camera.</summary>
        public Camera pressEventCamera => null;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
