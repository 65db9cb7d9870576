/*
 * Pairs a weather condition profile with a number of cooldown days.
 */
using System;
using UnityEngine;

namespace MelleLio.Engine.Environment
{
    public class EnvironmentWeatherConditionCooldown
    {
        public EnvironmentWeatherConditionProfile ProfileReference { get; set; }
        public int CooldownDays { get; set; }
    }
}
