/*
 * When a CharacterController collider with a SurvivorEquipment component enters the trigger, adds
 * the blueprint item if it isn't held already and notifies the craft and build modules.
 */
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using UnityEngine;

public class SurvivorKnowledgeVolume : MonoBehaviour
{
	public EquipmentItem blueprintYield;

	public void OnTriggerEnter(Collider other)
	{
		SurvivorEquipment equipmentInstance = other.GetComponent<SurvivorEquipment>();
		if (equipmentInstance != null && other is CharacterController)
		{
			// The ContainsItem check means re-entering the volume never adds the blueprint twice.
			if (blueprintYield != null && !equipmentInstance.ContainsItem(blueprintYield))
			{
				equipmentInstance.CreateAndAddItem(blueprintYield, false);
				SurvivorCore.InstanceCraftModule.NotifyNewBlueprints(-1, blueprintYield);
				SurvivorCore.InstanceBuildModule.NotifyNewBlueprints(-1, blueprintYield);
			}
		}
	}
}
