// Stand-in for Doozy's VisibilityState: where a UIView is between hidden and shown.
namespace Doozy.Engine.UI
{
    public enum VisibilityState
    {
        NotVisible,
        Showing,
        Visible,
        Hiding
    }
}
