// Stand-in for Unity's LOD and LODGroup: store the levels that are set; nothing is culled.
namespace UnityEngine
{
    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;
    }

    public class LODGroup : Component
    {
        private LOD[] lods = new LOD[0];

        public void SetLODs(LOD[] lods)
        {
            this.lods = (LOD[])lods.Clone();
        }

        public LOD[] GetLODs()
        {
            return (LOD[])lods.Clone();
        }
    }
}
