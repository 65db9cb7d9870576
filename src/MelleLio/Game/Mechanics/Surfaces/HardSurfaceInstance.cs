using System.Collections.Generic;

using UnityEngine;
using Sirenix.OdinInspector;

namespace MelleLio.Game.Mechanics.Surfaces
{
    /// <summary>
    /// Surface data on a collider or a terrain. On terrain, the dominant splat layer index selects
    /// the entry in splatSurfaceDescriptors.
    /// </summary>
    public class HardSurfaceInstance : MonoBehaviour
    {
        public enum SurfaceTypeEnum { Collider = 0, Terrain = 1 }

        [SerializeField] private SurfaceTypeEnum surfaceType = SurfaceTypeEnum.Collider;
        [SerializeField] [ShowIf("surfaceType", SurfaceTypeEnum.Collider)] private HardSurfaceDescriptor descriptor = null;

        [SerializeField] [ShowIf("surfaceType", SurfaceTypeEnum.Terrain)] private List<HardSurfaceDescriptor> splatSurfaceDescriptors = null;

        public SurfaceTypeEnum SurfaceType { get => surfaceType; }
        protected HardSurfaceDescriptor Descriptor { get => descriptor; }
        protected List<HardSurfaceDescriptor> SplatSurfaceDescriptors { get => splatSurfaceDescriptors; }
        public Terrain TerrainInstance { get; set; } = null;
        private AudioClip LastClip { get; set; }

        private void OnEnable()
        {
            // TerrainInstance is set only here and only for terrain surfaces. The splat lookups
            // depend on it.
            if (surfaceType == SurfaceTypeEnum.Terrain)
                TerrainInstance = GetComponent<Terrain>();
        }

        public AudioClip GetAudioFootstepClip(Vector3 worldPosition, bool running = false)
        {
            if (surfaceType == SurfaceTypeEnum.Collider)
            {
                List<AudioClip> clips = running ? Descriptor.RunstepClips : Descriptor.FootstepsClips;
                // An empty clip list yields no sound.
                if (clips.Count < 1)
                    return null;
                
                int i = Random.Range(0, clips.Count);
                // Rerolls by recursion when the pick repeats the last clip and a different clip
                // exists. A list holding only that clip returns it again.
                if (clips.Count > 1 && clips[i] == LastClip && clips.Exists(c => c != LastClip))
                    return GetAudioFootstepClip(worldPosition, running);

                return LastClip = clips[i];
            }
            else
            {
                int index = GetDominantTexture(worldPosition);
                // A layer index past the list returns null, so descriptors must follow the terrain
                // layer order.
                if (index >= splatSurfaceDescriptors.Count)
                    return null;

                List<AudioClip> clips = running ? splatSurfaceDescriptors[index].RunstepClips : splatSurfaceDescriptors[index].FootstepsClips;

                if (clips.Count < 1)
                    return null;

                int i = Random.Range(0, clips.Count);

                if (clips.Count > 1 && clips[i] == LastClip && clips.Exists(c => c != LastClip))
                    return GetAudioFootstepClip(worldPosition, running);

                return LastClip = clips[i];
            }
        }

        public HardSurfaceDescriptor GetDescriptorAt(Vector3 worldPosition)
        {
            if (SurfaceType == SurfaceTypeEnum.Collider)
                return descriptor;

            else
            {
                int index = GetDominantTexture(worldPosition);
                if (index >= SplatSurfaceDescriptors.Count)
                    return null;
                return SplatSurfaceDescriptors[index];
            }
        }

        private float[] GetTextureMix(Vector3 WorldPos)
        {
            //	returns an array containing the relative mix of textures
            //	on the main terrain at this world position.

            //	The number of values in the array will equal the number
            //	of textures added to get terrain.

            //	CALCULATE WHICH SPLAT MAP POSITION THE WORLDPOS CORRESPONDS TO.
            // 	you need to convert the position in world space, which 
            //	is a value between 0,0,0 and the terrain's width,height,length
            //	into a value between 0,0,0 and 1,1,1 - which is how various things in 
            //	terrain are stored.	

            //	The (x) and (z) coordinate represents the positions of the splat map - since this 
            //	is a 2D array.  The (y) value relates to your layers and needs no special 
            //	calculation
            int posX = ((int)(((WorldPos.x - TerrainInstance.transform.position.x) / TerrainInstance.terrainData.size.x) * TerrainInstance.terrainData.alphamapWidth));
            // Maps world x/z to alphamap cells. For example, a terrain at x 100 with size 200 and
            // alphamapWidth 512 gives (150-100)/200*512 = 128 for world x 150.
            int posZ = ((int)(((WorldPos.z - TerrainInstance.transform.position.z) / TerrainInstance.terrainData.size.z) * TerrainInstance.terrainData.alphamapHeight));

            //	GET THE SPLAT DATA AT THIS LOCATION.  time to deal with our 3D array
            float[,,] splatmapData = TerrainInstance.terrainData.GetAlphamaps(posX, posZ, 1, 1);

            //	CHANGE THE RETURNED ARRAY OF TEXTURE VALUES INTO A SINGLE DIMENSION 
            //	FLOATING POINT ARRAY(which means it will run from 0,0,0 to 0,0,n).  
            //	This is the data you'll be returning - showing which texture is the most and 
            //	how much it weighs
            float[] cellMix = new float[splatmapData.GetUpperBound(2) + 1];
            for (int n = 0; n < cellMix.Length; n++)
            {
                // A single sampled cell, so only [0,0,n] holds data.
                cellMix[n] = splatmapData[0, 0, n];
            }
            return cellMix;
        }
        private int GetDominantTexture(Vector3 WorldPos)
        {
            //  returns the zero-based index of the most dominant texture
            //  on the main terrain at this world position.
            float[] mix = GetTextureMix(WorldPos);

            // Starting at 0 means all-zero weights return layer 0, and ties keep the lower index.
            float maxMix = 0;
            int maxIndex = 0;

            // loop through each mix value and find the maximum
            for (int n = 0; n < mix.Length; n++)
            {
                if (mix[n] > maxMix)
                {
                    maxIndex = n;
                    maxMix = mix[n];
                }
            }

            return maxIndex;
        }
    }
}
