using UnityEngine;

namespace DraleNo.Utils
{
    public static class Layers
    {
        // The number of the lowest layer in the mask
        public static int MaskToNumber(LayerMask mask)
        {
            int value = mask.value;
            for (int layer = 0; layer < 32; layer++)
            {
                if ((value & (1 << layer)) != 0)
                {
                    return layer;
                }
            }
            return 0;
        }
    }
}
