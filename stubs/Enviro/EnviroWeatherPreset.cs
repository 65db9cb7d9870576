// Stand-in for Enviro's weather preset asset: a named weather the sky can change to; its visuals are not needed.
using UnityEngine;

public class EnviroWeatherPreset : ScriptableObject
{
    public string Name;
}
