/*
 * Serializable container for wind speed, direction and weight.
 */
using System;
using UnityEngine;

namespace MelleLio.Engine.Environment
{
    [Serializable]
    public class EnvironmentWindData
    {
        public EnvironmentWindData()
        {

        }
        /// <summary>
        /// Copies all three values, so later changes to one instance do not affect the other.
        /// </summary>
        public EnvironmentWindData(EnvironmentWindData source)
        {
            WindSpeed = source.WindSpeed;
            WindDirection = source.WindDirection;
            WindWeight = source.WindWeight;
        }
        public float WindSpeed { get; set; }
        public float WindDirection { get; set; }
        public float WindWeight { get; set; }
    }
}
