// Stand-in for Unity's UI Navigation: the navigation mode a Selectable stores.
namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode
        {
            None = 0
        }

        public Mode mode { get; set; }
    }
}
