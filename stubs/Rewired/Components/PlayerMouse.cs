// Stand-in for Rewired's PlayerMouse component (the virtual cursor): stores the area it may move in.
using Rewired.Utils.Classes.Data;
using UnityEngine;

namespace Rewired.Components
{
    public class PlayerMouse : MonoBehaviour
    {
        public ScreenRect movementArea { get; set; }
    }
}
