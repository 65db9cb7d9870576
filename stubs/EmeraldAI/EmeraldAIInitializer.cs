// Stand-in for Emerald AI's EmeraldAIInitializer: a marker component of an agent; the stand-in agent needs no setup step.
using UnityEngine;

namespace EmeraldAI.Utility
{
    public class EmeraldAIInitializer : MonoBehaviour
    {
    }
}
