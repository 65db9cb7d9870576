using MelleLio.Game.Survivor.Equipment;
using System;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Interactables
{
	/// <summary>
	/// CookingSpot Recipe definition class
	/// </summary>
	[Serializable]
	public class CookingSpotRecipe
	{
		/// <summary>
		/// Base item
		/// </summary>
		public EquipmentItem baseItem = null;
		/// <summary>
		/// Sub-base item
		/// </summary>
		public EquipmentItem subItem = null;
		/// <summary>
		/// Determines that the result of mixing can be taken from the cooking spot
		/// </summary>
		public bool allowTaking = false;
		/// <summary>
		/// Result of mixing
		/// </summary>
		public EquipmentItem resultItem = null;
	}
}
