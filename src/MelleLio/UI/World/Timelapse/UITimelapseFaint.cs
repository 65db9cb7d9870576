/*
 * Gives singleton access to the first UITimelapseFaint found in the loaded scenes, searching again
 * once the cached one is destroyed; all of its behaviour comes from the clock panel.
 */
namespace MelleLio.UI.World.Timelapse
{
    public class UITimelapseFaint : UITimelapseClock
    {
        private static UITimelapseFaint instance;

        public static UITimelapseFaint Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<UITimelapseFaint>();
                }
                return instance;
            }
        }
    }
}
