/*
 * Two kinds of modal window: Question and Info.
 */
namespace MelleLio.UI.Globals.Modal
{
    public enum ModalType
    {
        Question,
        Info
    }
}
