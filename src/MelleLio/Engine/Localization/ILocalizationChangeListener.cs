/*
 * Callback for objects to refresh when the active localization changes.
 */
namespace MelleLio.Engine.Localization
{
    public interface ILocalizationChangeListener
    {
        void OnLocalizationChanged();
    }
}
