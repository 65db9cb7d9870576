// The boot scene: the objects that live for the whole run (Control, settings, localization, saves, scenes, audio, modal window, fades...).
public static class BootScene
{
    public static void Build()
    {
    }
}
