// The main-menu scene.
public static class MainMenu
{
    public static void Build()
    {
    }
}
