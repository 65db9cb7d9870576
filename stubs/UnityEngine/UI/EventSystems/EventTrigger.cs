// Stand-in for Unity's EventTrigger: a component the code only switches on and off.
namespace UnityEngine.EventSystems
{
    public class EventTrigger : MonoBehaviour
    {
    }
}
