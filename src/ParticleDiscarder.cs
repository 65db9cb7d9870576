/*
 * Registers this component as a volume with every WeatherParticle instance while enabled, and
 * deregisters it from each one on disable.
 */
using MelleLio.Game.Environment;
using UnityEngine;

public class ParticleDiscarder : MonoBehaviour
{
    private void OnEnable()
    {
        for (int i = 0; i < WeatherParticle.Instances.Length; i++)
        {
            WeatherParticle.Instances[i].RegisterVolume(this);
        }
    }
    private void OnDisable()
    {
        for (int i = 0; i < WeatherParticle.Instances.Length; i++)
        {
            WeatherParticle.Instances[i].DeregisterVolume(this);
        }
    }
}
