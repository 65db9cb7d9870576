// Stand-in for Steamworks' friends API: does nothing; the last web overlay URL asked for is kept so it can be observed.
namespace Steamworks
{
    public static class SteamFriends
    {
        public static string LastWebOverlayUrl { get; private set; }

        public static void OpenWebOverlay(string url, bool modal)
        {
            LastWebOverlayUrl = url;
        }
    }
}
