/*
 * Hooks for an inventory slot, named by its identifier: a check before an item goes in, then
 * notices of input, output and destruction.
 */
using MelleLio.Game.Survivor.Equipment;

public interface IInventorySlotIOHandler
{
    bool AllowSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance);
    void OnSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance);
    void OnSlotOutput(string slotIdentifier);
    void OnSlotDestroy(string slotIdentifier);
}
