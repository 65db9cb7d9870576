/*
 * On Start, turns off shadow casting for every MeshRenderer and SkinnedMeshRenderer under the
 * first-person container, including inactive children.
 */
using System.Collections.Generic;
using UnityEngine;

public class SurvivorMaterialsMapper : MonoBehaviour
{
    [System.Serializable]
    public class ShaderRemapPair
    {
        public Shader baseShader;
        public Shader newShader;
    }

    public Transform firstPersonContainer;
    public List<ShaderRemapPair> shaderRemapPairs;

    private void Start()
    {
        ShaderRemap();
    }

    private void ShaderRemap()
    {
        // Passing true also collects renderers on inactive objects.
        var renderers = firstPersonContainer.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i] is MeshRenderer || renderers[i] is SkinnedMeshRenderer)
            {
                renderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }
    }
}
