// Stand-in for NGSS's directional-light soft shadows component: stores the quality settings the game sets; draws nothing.
using UnityEngine;

public class NGSS_Directional : MonoBehaviour
{
    public int NGSS_SHADOWS_RESOLUTION;
    public int NGSS_SAMPLING_TEST;
    public int NGSS_SAMPLING_FILTER;
    public int NGSS_DENOISER_ITERATIONS;
    public bool NGSS_PCSS_ENABLED;
    public float NGSS_CASCADES_BLENDING;
    public float GLOBAL_SHADOWS_DISTANCE;
}
