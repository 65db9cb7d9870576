/*
 * Asset holding an id, a localized name key and a value that the inspector limits to -1 to 1. All
 * three have public setters, and no asset menu entry is declared here.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Health
{

	[Serializable]
	public class WellbeingAction : ScriptableObject
	{
		[SerializeField, Required, OnValueChanged("OnInspector")]
		private string id;
		[SerializeField] private string nameLocaleStringId;
		[SerializeField, Required] [Range(-1f, 1f)] private float value;

		public string Id { get => id; set => id = value; }
		public string NameLocaleStringId { get => nameLocaleStringId; set => nameLocaleStringId = value; }
		/// <summary>
		/// this.value names the field. A bare value would mean the setter's own parameter and
		/// assign it to itself.
		/// </summary>
		public float Value { get => value; set => this.value = value; }

	}
	
}
