// Stand-in for the NM_Wind wind-zone tool: stores the wind speed and turbulence the game sets; moves nothing.
using UnityEngine;

public class NM_Wind : MonoBehaviour
{
    public float WindSpeed;
    public float Turbulence;
}
