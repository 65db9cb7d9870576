// Stand-in for SuperBlur's camera blur effect: owns the render texture the blurred screen goes into; nothing is drawn into it.
using UnityEngine;

namespace SuperBlur
{
    public class SuperBlur : MonoBehaviour
    {
        public RenderTexture RtBlurred { get; private set; }

        private void Awake()
        {
            RtBlurred = RenderTexture.GetTemporary(Screen.width, Screen.height, 0);
        }
    }
}
