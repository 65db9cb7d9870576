/*
 * A create-menu asset naming one PostProcessLayer anti-aliasing mode, chosen in the Inspector and
 * read-only to code; a new asset starts at the enum's zero value.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace MelleLio.Engine.Settings.Graphics
{
    [CreateAssetMenu(fileName = "AntiAliasingProfile.asset", menuName = "Settings/Graphics/AntiAliasingProfile", order = 2)]
    public class AntiAliasingProfile : ScriptableObject
    {
        [SerializeField] private PostProcessLayer.Antialiasing antialiasingType;

        public PostProcessLayer.Antialiasing AntialiasingType => antialiasingType;
    }
}
