/// <summary>
/// Pair of callbacks for objects that act when a save is loaded or written.
/// </summary>
public interface ISaveGameDependant
{
    void OnSaveLoad();
    void OnSaveWrite();
}
