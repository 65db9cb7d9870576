// Stand-in for Enviro's settings groups and presets: plain data the game sets and reads.
using System;
using UnityEngine;

[Serializable]
public class EnviroAuroraSettings
{
    public AnimationCurve auroraIntensity = new AnimationCurve();
}

[Serializable]
public class EnviroCloudSettings
{
    public float cloudsTimeScale = 1f;
}

[Serializable]
public class EnviroVolumeLightSettings
{
    public int SampleCount;
}

public class EnviroVolumeCloudsQuality : ScriptableObject
{
}
