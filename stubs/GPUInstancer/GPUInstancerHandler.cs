// Stand-in for GPU Instancer's handler: keeps the instances under it that it draws; removing one stops drawing it. Draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace GPUInstancer
{
    public class GPUInstancerHandler : MonoBehaviour
    {
        private readonly List<GPUInstancerPrefab> instances = new List<GPUInstancerPrefab>();

        private void Awake()
        {
            instances.AddRange(GetComponentsInChildren<GPUInstancerPrefab>(true));
        }

        public void RemovePrefab(GPUInstancerPrefab prefab, bool setRenderersEnabled)
        {
            instances.Remove(prefab);
        }
    }
}
