// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer and MeshFilter: store their materials and mesh and give them back; nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] sharedMaterials = new Material[0];
        private bool materialsInstanced;

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set
            {
                sharedMaterials = new[] { value };
                materialsInstanced = false;
            }
        }

        public Material material
        {
            get
            {
                Material[] all = materials;
                return all.Length > 0 ? all[0] : null;
            }
            set
            {
                sharedMaterials = new[] { value };
                materialsInstanced = true;
            }
        }

        public Material[] materials
        {
            get
            {
                if (!materialsInstanced)
                {
                    for (int i = 0; i < sharedMaterials.Length; i++)
                    {
                        if (sharedMaterials[i] != null)
                        {
                            sharedMaterials[i] = new Material(sharedMaterials[i]) { name = sharedMaterials[i].name + " (Instance)" };
                        }
                    }
                    materialsInstanced = true;
                }
                return (Material[])sharedMaterials.Clone();
            }
        }

        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                // Without a MeshFilter mesh, a unit box at the origin is used, so a
                // SkinnedMeshRenderer gets that box scaled and turned by its transform, where
                // Unity takes its bounds from the renderer's own mesh.
                Bounds local = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                Vector3 scale = transform.lossyScale;
                Bounds world = new Bounds(transform.position, Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z);
                    Vector3 point = transform.position + transform.rotation * Vector3.Scale(corner, scale);
                    if (i == 0)
                    {
                        world = new Bounds(point, Vector3.zero);
                    }
                    else
                    {
                        world.Encapsulate(point);
                    }
                }
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        private Mesh sharedMeshValue;
        private bool meshInstanced;

        public Mesh sharedMesh
        {
            get { return sharedMeshValue; }
            set
            {
                sharedMeshValue = value;
                meshInstanced = false;
            }
        }

        public Mesh mesh
        {
            get
            {
                if (!meshInstanced && sharedMeshValue != null)
                {
                    sharedMeshValue = sharedMeshValue.Copy();
                    meshInstanced = true;
                }
                return sharedMeshValue;
            }
        }
    }
}
