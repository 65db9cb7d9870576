using MelleLio.Game.Difficulty;

// The game's data assets (ScriptableObjects) with the fewest entries that let each job run; made anew at each boot.
public static class GameData
{
    public static DifficultyBundle Difficulties { get; private set; }

    public static void Create()
    {
        Difficulties = Kit.Data<DifficultyBundle>("Difficulty Properties Bundle");
    }
}
