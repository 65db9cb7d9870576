/*
 * Base for equipable item behaviours: Initialize finds and caches the owning survivor's equipment,
 * animator, skills, core and camera field-of-view controller for subclasses. Unity hooks are
 * virtual and empty so subclasses can override them and call base. The custom field of view
 * setting is only shown in the inspector when enabled.
 */
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Animation;
using MelleLio.Game.Survivor.Skills;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Equipables
{
	public class ItemLogicBase : MonoBehaviour
	{
		#region Logic Variables
		
		[Title("Item Logic - Base Setup")]
		[SerializeField]
		private bool useCustomFov;
		[ShowIf("useCustomFov", true), Indent(1)]
		[SerializeField] 
		private int customFov = 60;

		protected EquipmentItemRuntime EquipmentItemInstance { get; set; }
		protected SurvivorEquipment SurvivorEquipmentInstance { get; set; }
		protected SurvivorCore SurvivorCoreInstance { get; set; }
		protected FOVController SurvivorCoreFov { get; set; }
		protected SurvivorAnimator SurvivorAnimatorInstance { get; set; }
		protected SurvivorSkills SurvivorSkillsInstance { get; set; }
		
		#endregion
		
		protected virtual void OnEnable()
		{
		}

		protected virtual void Update()
		{
		}

		protected virtual void OnDisable()
		{
		}

		/// <summary>
		/// Must run before subclasses use the cached references. It needs a SurvivorEquipment in a
		/// parent with the other survivor components on that same object. EquipmentItemInstance is
		/// set only when an EquipmentSlotObjectInstance is on this object.
		/// </summary>
		public virtual void Initialize()
		{
			EquipmentSlotObjectInstance objectInstance = GetComponent<EquipmentSlotObjectInstance>();
			if (objectInstance)
			{
				EquipmentItemInstance = objectInstance.EquipmentItemInstance;
			}
		
			SurvivorEquipmentInstance = GetComponentInParent<SurvivorEquipment>();
			SurvivorAnimatorInstance = SurvivorEquipmentInstance.GetComponent<SurvivorAnimator>();
			SurvivorSkillsInstance = SurvivorEquipmentInstance.GetComponent<SurvivorSkills>();
			SurvivorCoreInstance = SurvivorEquipmentInstance.GetComponent<SurvivorCore>();
			SurvivorCoreFov = SurvivorCoreInstance.CameraInstance.GetComponent<FOVController>();
		}
	}
}
