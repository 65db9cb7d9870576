/// <summary>
/// Called by SaveManager on every instance in loaded scenes, inactive ones included: after a load,
/// and before a save is written.
/// </summary>
public interface ISaveable
{
    void OnGameLoaded();
    void OnGameSaving();
}
