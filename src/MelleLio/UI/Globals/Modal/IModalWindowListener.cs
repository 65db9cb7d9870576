/*
 * A callback that receives a ModalResponse together with a string id.
 */
namespace MelleLio.UI.Globals.Modal
{
    public interface IModalWindowListener
    {
        void OnModalResponse(ModalResponse response, string response_id);
    }
}
