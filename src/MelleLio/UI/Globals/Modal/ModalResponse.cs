/*
 * POSITIVE is another name for Ok; both equal 0.
 */
namespace MelleLio.UI.Globals.Modal
{
    public enum ModalResponse
    {
        Ok,
        Cancel,
        POSITIVE = Ok
    }
}
