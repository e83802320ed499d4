// Part of the Unity engine stand-in: the pointer-click interface UI scripts implement. The player
// delivers clicks itself (there is no pointer), calling OnPointerClick on the clicked object.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        /// <summary>True when the click ends a drag (a scroll); the player's clicks are plain taps.</summary>
        public bool dragging { get; set; }
        public Vector2 position { get; set; }
    }

    /// <summary>Base of the UI components: a MonoBehaviour.</summary>
    public class UIBehaviour : MonoBehaviour { }
}
