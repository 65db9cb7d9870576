using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Class for containing known gpu detection information.
/// </summary>
[Serializable, InlineProperty, HideLabel]
public class SettingsPerformanceDetectionGPU
{
    public string name;
    public float score;
}

/// <summary>
/// The class which resolves settings based on hardware.
/// </summary>
[CreateAssetMenu(fileName = "Detector.asset", menuName = "Graphics/Detection/Detector", order = 2)]
public class SettingsPerformanceDetection : SerializedScriptableObject
{
   
    /// <summary>
    /// The dictionary which links gpu model hexadecimal ids to a simple name, and information about the relative speed of the model in a scale from 0-1.
    /// </summary>
    public Dictionary<string, SettingsPerformanceDetectionGPU> GpuDictionary => gpuDictionary;
    [TitleAttribute("GPU Detection settings"), SerializeField]
    private Dictionary<string, SettingsPerformanceDetectionGPU> gpuDictionary = null;

    /// <summary>
    /// The score used when the gpu model is not found in the dictionary.
    /// </summary>
    public float GpuFallbackScore => gpuFallbackScore;
    [SerializeField]
    float gpuFallbackScore;

    /// <summary>
    /// The dictionary which links cpu core count to a relative performance from 0-1.
    /// </summary>
    public Dictionary<int, float> CpuDictionary => cpuDictionary;
    [TitleAttribute("CPU Detection settings"), SerializeField]
    private Dictionary<int, float> cpuDictionary = null;

    /// <summary>
    /// The score used when the cpu core count is not found in the dictionary.
    /// </summary>
    public float CpuFallbackScore => cpuFallbackScore;
    [SerializeField]
    float cpuFallbackScore;

    /// <summary>
    /// The linearity or distribution between cpu and gpu scores. 1 means all cpu and 0 means all gpu.
    /// </summary>
    public float CpuGpuRatio => cpuGpuRatio;
    [TitleAttribute("Result settings"), SerializeField, Range(0f,1f)]
    float cpuGpuRatio;

    /// <summary>
    /// Converts the renderer hardware's device id to a uppercase hexadecimal representation.
    /// </summary>
    /// <returns>returns a uppercase hex string.</returns>
    public string GetGpuID()
    {
        // Hex without a prefix or padding; for example, device id 7041 becomes "1B81". Dictionary
        // keys must use this exact form.
        return Convert.ToString(SystemInfo.graphicsDeviceID, 16).ToUpper()
            ;
    }

    /// <summary>
    /// Performs a series of checks and returns a performance score in a relative 0-1 range.
    /// </summary>
    /// <returns>0-1 performance score.</returns>
    public float DetectPerformance()
    {
        // Weighted blend: with ratio 0.25, cpu 0.8 and gpu 0.4, the result is 0.2 + 0.3 = 0.5. If
        // both scores are in 0-1, the result is too.
        float cpu = DetectCPUScore() * CpuGpuRatio;
        float gpu = DetectGPUScore() * (1f - CpuGpuRatio);

        return cpu + gpu;
    }

    /// <summary>
    /// Used for detecting the device id of the graphics hardware and returning an associating score.
    /// </summary>
    private float DetectGPUScore()
    {
        string currentID = GetGpuID();
        
        // Only an exact key match counts. A dictionary left unassigned throws here.
        if(!GpuDictionary.ContainsKey(currentID))
        {
            return GpuFallbackScore;
        }

        return GpuDictionary[currentID].score;
    }

    /// <summary>
    /// Used for detecting the core count of the cpu hardware and returning an associating score.
    /// </summary>
    private float DetectCPUScore()
    {
        int cores = SystemInfo.processorCount;

        // Core counts are matched exactly, with no interpolation; for example, 6 cores with only 4
        // and 8 listed uses the fallback.
        if (!CpuDictionary.ContainsKey(cores))
        {
            return CpuFallbackScore;
        }

        return CpuDictionary[cores];
    }
}
