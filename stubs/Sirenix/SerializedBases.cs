// Stand-in for Odin's serialized base classes: plain Unity bases (Odin's extra serialization is not needed here).
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : MonoBehaviour
    {
    }

    public class SerializedScriptableObject : ScriptableObject
    {
    }
}
