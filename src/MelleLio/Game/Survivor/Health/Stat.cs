/*
 * Asset defining one health stat: its id, localized name and description keys, default caps, value
 * and gain settings, and the list of StatState ranges it can be in. The max cap can come from
 * another Stat instead of a fixed number, and the inspector hides the fixed max once maxCapStat is
 * assigned.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace MelleLio.Game.Survivor.Health {
	[Serializable]
	[CreateAssetMenu(fileName = "HealthStat.asset", menuName = "Character/Health/Stat System/Stat", order = 1)]
	public class Stat : ScriptableObject {

		public string Id => id;
		
		[Title("Stat Description")]
		[OnInspectorGUI("OnInspectorId", true), Required()] [SerializeField] private string id;

		public string NameStringLocaleId => uiNameStringLocaleId;
		/// <summary>
		/// FormerlySerializedAs keeps values saved under the old field name. Removing it would
		/// blank this key on existing assets. The same holds for the description key below.
		/// </summary>
		[Required] [FormerlySerializedAs("uiBameStringLocaleId")] [SerializeField] private string uiNameStringLocaleId;

		public string DescriptionStringLocaleId => uiDescriptionStringLocaleId;
		[FormerlySerializedAs("descriptionStringLocaleId")] [SerializeField] private string uiDescriptionStringLocaleId;


		[Title("Stat Defaults")]
		[SerializeField] private float defaultMinCapValue;
		/// <summary>
		/// HideIf only hides the field in the inspector. The value stays serialized and is still
		/// returned by DefaultMaxCapValue.
		/// </summary>
		[SerializeField, HideIf("maxCapStat")] private float defaultMaxCapValue;
		[SerializeField, Indent] private Stat maxCapStat;

		[Space]
		[SerializeField] private float defaultValue;
		[SerializeField] private float defaultValueGain;
		[Space]
		[SerializeField] private float defaultValueGainMultiplier;
		[SerializeField] private float defaultValueLossMultiplier;
		[SerializeField] private bool hasGainCooldownAfterLoss;
		[SerializeField] private bool isDifficultyTied;
		

		public float DefaultMinCapValue => defaultMinCapValue;
		public float DefaultMaxCapValue => defaultMaxCapValue;
		public float DefaultValue => defaultValue;
		public float DefaultValueGain => defaultValueGain;
		public float DefaultValueGainMultiplier => defaultValueGainMultiplier;
		public float DefaultValueLossMultiplier => defaultValueLossMultiplier;

		/// <summary>
		/// The inspector checks this list with ValidateStats and shows any failure as an error.
		/// </summary>
		[Title("Stat States")]
		[SerializeField] 
		[ValidateInput("ValidateStats", defaultMessageType: InfoMessageType.Error)]
		[InlineEditor(InlineEditorModes.FullEditor)]
		private List<StatState> states;
		
		public List<StatState> States => states;
		public Stat MaxCapStat => maxCapStat;
		public bool HasGainCooldownAfterLoss => hasGainCooldownAfterLoss;
		public bool IsDifficultyTied => isDifficultyTied;
	}
}
