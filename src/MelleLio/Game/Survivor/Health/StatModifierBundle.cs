using System;
using MelleLio.Game.Survivor.Health;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Health {
	[Serializable]
	[CreateAssetMenu(fileName = "StatModifierBundle.asset", menuName = "Character/Health/Stat System/Stat Modifier Bundle", order = 23)]
	public class StatModifierBundle : ScriptableObject {

		public string BundleId { get => bundleId; set => bundleId = value; }
		[SerializeField, OnInspectorGUI("OnNameValueChanged", true),] private string bundleId = string.Empty;

		/// <summary>
		/// The setter replaces the whole list reference instead of copying entries.
		/// </summary>
		public List<StatModifier> BundleContents { get => bundleContents; set => bundleContents = value; }
		[SerializeField, InlineEditor(InlineEditorModes.FullEditor), HorizontalGroup("statModifiersGroup"), 
		ListDrawerSettings(CustomRemoveElementFunction = "RemoveStatModifierBundle", HideAddButton = true)] 
		private List<StatModifier> bundleContents = new List<StatModifier>();

		/// <summary>
		/// Hidden in the inspector but still serialized, so the link survives saving.
		/// </summary>
		[HideInInspector] [SerializeField] private Affliction parentAffliction;
		public Affliction ParentAffliction { get => parentAffliction; set => parentAffliction = value; }


		/// <summary>
		/// Not serialized, so it starts at 0 after load. It counts only OnMinutePassed calls since
		/// the last ResetTimeout.
		/// </summary>
		public int MinutesActive { get; set; }

		[SerializeField] private bool useTimeout;
		[SerializeField, Indent, ShowIf("useTimeout")] private int minutesToTimeout;
		public bool UseTimeout { get => useTimeout; set => useTimeout = value; }
		public int MinutesToTimeout { get => minutesToTimeout; set => minutesToTimeout = value; }

		public void SetMinCap(string id, float value) {
			// Every lookup in this class matches on TargetStatId and uses List.Find, which returns
			// only the first match. A later modifier with the same id is never reached. An
			// unmatched id makes setters and adders do nothing.
			var modifier = BundleContents.Find( x => x.TargetStatId == id );
			if(modifier != null)
				modifier.AddMinCap = value;
		}

		/// <summary>
		/// Adds to the current value instead of replacing it. For example, a stored 2 plus
		/// AddMinCap(id, 3) gives 5.
		/// </summary>
		public void AddMinCap( string id, float value ) {
			var modifier = BundleContents.Find( x => x.TargetStatId == id );
			if(modifier != null)
				modifier.AddMinCap += value;
		}

		public float GetMinCap( string id ) {
			var modifier = BundleContents.Find( x => x.TargetStatId == id );
			// NaN means no modifier targets this id. Test it with float.IsNaN, since NaN never
			// equals itself.
			return modifier != null ? modifier.AddMinCap : float.NaN;
		}

		/// <summary>
		/// Sets bundle max cap to the specified value.
		/// </summary>
		/// <param name="value">Value.</param>
		public void SetMaxCap( string id, float value ) {
			var modifier = BundleContents.Find( x => x.TargetStatId == id );
			if(modifier != null)
				modifier.AddMaxCap = value;
		}

		/// <summary>
		/// Adds value to the bundle Max Cap.
		/// </summary>
		/// <param name="value">Value.</param>
		public void AddMaxCap( string id, float value ) {
			var modifier = BundleContents.Find( x => x.TargetStatId == id );
			if(modifier != null)
				modifier.AddMaxCap += value;
		}

		/// <summary>
		/// Returns the bundle max cap.
		/// </summary>
		/// <returns>The max cap.</returns>
		public float GetMaxCap(string id) {
			var modifier = BundleContents.Find( x => x.TargetStatId == id );
			return modifier != null ? modifier.AddMaxCap : float.NaN;
		}		

		/// <summary>
		/// Sets bundle Gain to the specified value.
		/// </summary>
		/// <param name="value">Value.</param>
		public void SetGain(string id, float value) {
			var modifier = BundleContents.Find( x => x.TargetStatId == id );
			if(modifier != null)
				modifier.AddGain = value;
		}
		
		/// <summary>
		/// Adds value to the bundle Gain.
		/// </summary>
		/// <param name="value">Value.</param>
		public void AddGain(string id, float value) {
			var modifier = BundleContents.Find( x => x.TargetStatId == id );
			if(modifier != null)
				modifier.AddGain += value;
		}

		/// <summary>
		/// Returns the bundle Gain.
		/// </summary>
		/// <returns>The gain.</returns>
		public float GetGain(string id) {
			var modifier = BundleContents.Find( x => x.TargetStatId == id );
			return modifier != null ? modifier.AddGain : float.NaN;
		}

		/// <summary>
		/// Sets bundle gain multiplier to the specified value.
		/// </summary>
		/// <param name="value">Value.</param>
		public void SetGainMultiplier(string id, float value) {
			var modifier = BundleContents.Find( x => x.TargetStatId == id );
			if(modifier != null)
				modifier.AddGainMultiplier = value;
		}

		/// <summary>
		/// Adds value to the bundle gain multiplier.
		/// </summary>
		/// <param name="value">Value.</param>
		public void AddGainMultiplier(string id, float value) {
			var modifier = BundleContents.Find( x => x.TargetStatId == id );
			if(modifier != null)
				modifier.AddGainMultiplier += value;
		}

		/// <summary>
		/// Returns the bundle gain multiplier.
		/// </summary>
		/// <returns>The gain multiplier.</returns>
		public float GetGainMultiplier(string id) {
			var modifier = BundleContents.Find( x => x.TargetStatId == id );
			return modifier != null ? modifier.AddGainMultiplier : float.NaN;
		}

		/// <summary>
		/// Sets bundle loss multiplier to the specified value.
		/// </summary>
		/// <param name="value">Value.</param>
		public void SetLossMultiplier(string id, float value) {
			var modifier = BundleContents.Find( x => x.TargetStatId == id );
			if(modifier != null)
				modifier.AddLossMultiplier = value;
		}

		/// <summary>
		/// Adds value to the bundle loss multiplier.
		/// </summary>
		/// <param name="value">Value.</param>
		public void AddLossMultiplier(string id, float value) {
			var modifier = BundleContents.Find( x => x.TargetStatId == id );
			if(modifier != null)
				modifier.AddLossMultiplier += value;
		}

		/// <summary>
		/// Returns the bundle loss multiplier.
		/// </summary>
		/// <returns>The loss multiplier.</returns>
		public float GetLossMultiplier(string id) {
			var modifier = BundleContents.Find( x => x.TargetStatId == id );
			return modifier != null ? modifier.AddLossMultiplier : float.NaN;
		}

		/// <summary>
		/// Zeroes the numeric values of every contained modifier. Their targets and types are kept.
		/// </summary>
		public void Reset() {
			BundleContents.ForEach( x => x.Reset() );
		}

		/// <summary>
		/// Turns the timeout on and restarts the count. For example, SetupTimeout(30) leaves
		/// MinutesToTimeout at 30 and MinutesActive at 0.
		/// </summary>
		public void SetupTimeout(int minutesDuration) {
			UseTimeout = true;
			MinutesToTimeout = minutesDuration;
			ResetTimeout();
		}

		public void ResetTimeout() {
			MinutesActive = 0;
		}

		/// <summary>
		/// Only increments the counter. Nothing here compares MinutesActive with MinutesToTimeout
		/// or reads UseTimeout.
		/// </summary>
		public void OnMinutePassed() {
			MinutesActive++;
		}
	}

}
