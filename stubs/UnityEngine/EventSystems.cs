// Stand-in for the game engine: the uGUI event system types the scripts name, and the EventTrigger a scene wires to pointer down and up.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public class BaseEventData { }
	public class PointerEventData : BaseEventData { }
	public class EventSystem : MonoBehaviour { }
	public enum EventTriggerType { PointerDown = 2, PointerUp = 3 }

	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}
		public List<Entry> triggers = new List<Entry>();
		// What the event system does when the pointer goes down or up on the object.
		internal void Execute(EventTriggerType id) { foreach (Entry e in triggers.ToArray()) if (e.eventID == id) e.callback.Invoke(new PointerEventData()); }
	}
}
