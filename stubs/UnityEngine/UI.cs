// A plain stand-in for the Unity engine's UI and its pointer events, for a canvas with no camera
// whose screen points are its units. Only what the game's scripts and its example use.
namespace UnityEngine
{
	public class RectTransform : Component
	{
		public Vector2 sizeDelta, pivot, anchoredPosition;
	}

	public static class RectTransformUtility
	{
		/// <summary>The screen point less the rect's position.</summary>
		public static bool ScreenPointToLocalPointInRectangle (RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = screenPoint - rect.anchoredPosition;
			return true;
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Color color;
		public RectTransform rectTransform => GetComponent<RectTransform> () ?? gameObject.AddComponent<RectTransform> ();
	}

	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Button : Behaviour
	{
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position;
		public Camera pressEventCamera;
	}

	public interface IDragHandler
	{
		void OnDrag (PointerEventData eventData);
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown (PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp (PointerEventData eventData);
	}
}
