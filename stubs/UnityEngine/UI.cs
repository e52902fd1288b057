// Stand-in for the Unity engine, written for this game's calls: UI images, texts, buttons, canvas
// groups and canvases on a screen-space overlay (a RectTransform's world position is in screen
// pixels), and the event system whose RaycastAll finds the raycast-target graphics under a point.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        /// <summary>Null for an overlay canvas, whose coordinates are screen pixels.</summary>
        public Camera worldCamera;

        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

        /// <summary>The screen point in the rectangle's local space, on the rectangle's plane.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            if (cam != null) {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                Plane plane = new Plane(rect.rotation * -Vector3.forward, rect.position);
                if (!plane.Raycast(ray, out float enter)) {
                    localPoint = Vector2.zero;
                    return false;
                }
                world = ray.GetPoint(enter);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        internal RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Button : Behaviour
    {
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        /// <summary>The event system that was made last.</summary>
        public static EventSystem current;

        public EventSystem() { current = this; }

        /// <summary>The enabled raycast-target graphics under the pointer, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            List<UI.Graphic> graphics = Object.FindObjectsOfType<UI.Graphic>()
                .Where(g => g.enabled && g.raycastTarget && g.rectTransform != null && g.rectTransform.containsScreenPoint(eventData.position))
                .ToList();
            graphics.Reverse();
            raycastResults.AddRange(graphics.Select(g => new RaycastResult { gameObject = g.gameObject }));
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;

        public override string ToString() { return "Name: " + gameObject?.name; }
    }
}
