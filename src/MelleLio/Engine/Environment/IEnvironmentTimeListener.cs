/*
 * Receives each in-game minute, hour and day tick with the environment core that raised it.
 */
namespace MelleLio.Engine.Environment
{
    public interface IEnvironmentTimeListener
    {
        void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance);
        void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance);
        void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance);
    }
}
