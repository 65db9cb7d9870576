// Stand-in for Enviro's weather zone: the list of weather presets the zone may use.
using System.Collections.Generic;
using UnityEngine;

public class EnviroZone : MonoBehaviour
{
    public List<EnviroWeatherPreset> zoneWeatherPresets = new List<EnviroWeatherPreset>();
}
