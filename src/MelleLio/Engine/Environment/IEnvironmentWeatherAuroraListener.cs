/*
 * Callback given the weather module when an aurora is visible.
 */
namespace MelleLio.Engine.Environment
{
    public interface IEnvironmentWeatherAuroraListener
    {
        void OnAuroraVisible(EnvironmentModuleWeather enviWeatherInstance);
    }
}
