// Stand-in for GPU Instancer's prefab marker: marks a GameObject as one instance drawn by a GPUInstancerHandler.
using UnityEngine;

namespace GPUInstancer
{
    public class GPUInstancerPrefab : MonoBehaviour
    {
    }
}
