// Stand-in for Unity's Selectable: the base of pressable UI controls; a press counts only when active, enabled and interactable.
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public Navigation navigation { get; set; }

        protected bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Enclosing CanvasGroups are not consulted here, unlike in Unity.
        /// </summary>
        protected bool IsInteractable()
        {
            return interactable;
        }
    }
}
