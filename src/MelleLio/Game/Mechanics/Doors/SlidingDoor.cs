/*
 * Adds nothing to Door, so open, lock and save handling come from it unchanged.
 */
using UnityEngine;

using Sirenix.OdinInspector;

namespace MelleLio.Game.Mechanics.Doors
{
    [HideMonoScript]
    public class SlidingDoor : Door
    {
        
    }
}
