using UnityEngine;

namespace MelleLio.Game.Survivor.UI
{
    public class UIUsablePanel : MonoBehaviour
    {
        private static UIUsablePanel instance;

        public static UIUsablePanel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<UIUsablePanel>();
                }
                return instance;
            }
        }

        // An interaction's "use panel" flag gives the panel when set, and none otherwise.
        public static implicit operator UIUsablePanel(bool usePanel)
        {
            return usePanel ? Instance : null;
        }
    }
}
