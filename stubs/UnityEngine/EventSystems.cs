// Stand-in for Unity's event system: the pointer event types and handler interfaces that UI
// components implement; input is delivered by whoever calls the handlers.
namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		void OnEnable()
		{
			if (current == null)
				current = this;
		}
	}

	public class BaseEventData
	{
		public readonly EventSystem eventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			this.eventSystem = eventSystem;
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}
