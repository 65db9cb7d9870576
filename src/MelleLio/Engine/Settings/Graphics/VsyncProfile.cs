/*
 * A create-menu asset that holds one vsync integer, zero in a new asset and read-only.
 */
using UnityEngine;

namespace MelleLio.Engine.Settings.Graphics
{
    [CreateAssetMenu(fileName = "VsyncProfile.asset", menuName = "Settings/Graphics/VsyncProfile", order = 2)]
    public class VsyncProfile : ScriptableObject
    {
        [SerializeField] private int vsync;

        public int Vsync => vsync;
    }
}
