// Stand-in for the Odin Inspector enums: inspector markup options, no effect at run time.
namespace Sirenix.OdinInspector
{
    public enum TitleAlignments
    {
        Left
    }

    /// <summary>
    /// Odin's enum also has None and Info ahead of these, so the numeric values differ.
    /// </summary>
    public enum InfoMessageType
    {
        Warning,
        Error
    }

    public enum InlineEditorModes
    {
        GUIOnly,
        FullEditor
    }

    public enum InlineEditorObjectFieldModes
    {
        Boxed
    }

    public enum ButtonStyle
    {
        FoldoutButton
    }

    public enum ObjectFieldAlignment
    {
        Left
    }
}
