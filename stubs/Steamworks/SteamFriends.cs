// Stand-in for Steamworks' friends API: there is no Steam overlay here, so the web overlay prints the URL it was asked to open, in one line.
namespace Steamworks
{
    public static class SteamFriends
    {
        public static void OpenWebOverlay(string url, bool modal)
        {
            System.Console.WriteLine("Steam overlay: " + url);
        }
    }
}
