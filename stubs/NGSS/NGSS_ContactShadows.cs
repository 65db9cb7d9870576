// Stand-in for NGSS's contact shadows image effect: a component the game enables or disables; draws nothing.
using UnityEngine;

public class NGSS_ContactShadows : MonoBehaviour
{
}
