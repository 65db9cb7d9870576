// Stand-in for Unity's Space: the frame a Transform rotation or move is given in.
namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }
}
