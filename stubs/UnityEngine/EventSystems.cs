// Stand-in for the game engine: the uGUI event system types the scripts name.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public class BaseEventData { }
	public class PointerEventData : BaseEventData { }
	public class EventSystem : MonoBehaviour { }
}
