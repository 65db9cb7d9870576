// Stand-in for Unity's SystemInfo: describes this machine; there is no graphics device, so its id is 0.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static int processorCount { get { return Environment.ProcessorCount; } }
        /// <summary>
        /// Always 0 here, whereas Unity reports the graphics device's id.
        /// </summary>
        public static int graphicsDeviceID { get { return 0; } }
    }
}
