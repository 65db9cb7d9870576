// Stand-in for Enviro's sky manager: stores the volumetric lighting settings the game sets; draws nothing.
using UnityEngine;

public class EnviroSkyMgr : MonoBehaviour
{
    private static EnviroSkyMgr current;

    public bool useVolumeLighting;
    public EnviroVolumeLightSettings VolumeLightSettings = new EnviroVolumeLightSettings();

    public static EnviroSkyMgr instance
    {
        get
        {
            if (current == null)
            {
                current = FindObjectOfType<EnviroSkyMgr>();
            }
            return current;
        }
    }
}
