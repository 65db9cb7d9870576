/*
 * Callback given the weather module and the new condition profile when the weather changes.
 */
namespace MelleLio.Engine.Environment
{
    public interface IEnvironmentWeatherListener
    {
        void OnWeatherChanged(EnvironmentModuleWeather enviWeatherInstance, EnvironmentWeatherConditionProfile weatherInstance);
    }
}
