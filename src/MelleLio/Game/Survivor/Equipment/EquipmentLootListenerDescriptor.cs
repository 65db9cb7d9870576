/*
 * Pairs a loot listener with the item asset it concerns; both references can still be set after
 * construction.
 */
namespace MelleLio.Game.Survivor.Equipment
{
	public class EquipmentLootListenerDescriptor
	{
		public IEquipmentLootListener ListenerReference { get; set; }
		public EquipmentItem ItemReference { get; set; }

		public EquipmentLootListenerDescriptor(IEquipmentLootListener listenerReference, EquipmentItem itemReference)
		{
			ListenerReference = listenerReference;
			ItemReference = itemReference;
		}
	}
}
