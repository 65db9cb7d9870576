// The gameplay scene: the island with the player.
public static class Gameplay
{
    public static void Build()
    {
    }
}
