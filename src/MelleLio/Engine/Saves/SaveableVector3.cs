/*
 * A plain x, y, z copy of a Vector3 that Json.NET can write and read back, converted back with
 * ToVector3.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace MelleLio.Engine.Saves
{
    [System.Serializable]
    public class SaveableVector3
    {
        public float x;
        public float y;
        public float z;

        /// <summary>
        /// Private parameterless constructor marked for Json.NET, which then fills the public
        /// fields from the JSON.
        /// </summary>
        [JsonConstructor]
        private SaveableVector3()
        {
        }

        public SaveableVector3(Vector3 vector)
        {
            x = vector.x;
            y = vector.y;
            z = vector.z;
        }

        public Vector3 ToVector3()
        {
            return new Vector3(x, y, z);
        }
    }
}
