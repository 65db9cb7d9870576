/*
 * Gives singleton access to the first UITimelapseSleeping found in the loaded scenes, searching
 * again once the cached one is destroyed; all of its behaviour comes from the clock panel.
 */
namespace MelleLio.UI.World.Timelapse
{
    public class UITimelapseSleeping : UITimelapseClock
    {
        private static UITimelapseSleeping instance;

        public static UITimelapseSleeping Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<UITimelapseSleeping>();
                }
                return instance;
            }
        }
    }
}
