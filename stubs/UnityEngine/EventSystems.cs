// Stand-in for Unity's event system: the current event system, the pointer event data and the
// handler interfaces that UI components implement; input is delivered by whoever calls the handlers.
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; private set; }

		void OnEnable()
		{
			if (current == null)
				current = this;
		}
	}

	public class PointerEventData
	{
		public PointerEventData(EventSystem eventSystem)
		{
		}
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}
}
