/// <summary>
/// Callback for objects told when a new game starts.
/// </summary>
public interface INewgameListener
{
    void OnNewgameStarted();
}
