/*
 * A contract with one callback that receives an EquipmentItemRuntime.
 */
namespace MelleLio.Game.Survivor.Equipment
{
    public interface IEquipmentLootListener
    {
        void OnSurvivorEquipmentLootNotify(EquipmentItemRuntime itemInstance);
    }
}
