/*
 * Asset holding a list of Affliction entries, with an inspector button that logs their names and
 * ids for debugging.
 */
using System;
using System.Linq;
using UnityEngine;

namespace MelleLio.Game.Survivor.Health {
	
	[Serializable]
	[CreateAssetMenu(fileName = "AfflictionBundle.asset", menuName = "MelleLio/Character/Affliction Bundle", order = 402)]
	public class AfflictionBundle : ScriptableObject {
		[SerializeField]
		private System.Collections.Generic.List<Affliction> contents = new System.Collections.Generic.List<Affliction>();

		public System.Collections.Generic.List<Affliction> Contents => contents;

		// ============================
		// Debug                      =
		// ============================
		[Sirenix.OdinInspector.Button]
		public void PrintIds() {
			// Sorts by the Unity asset name so the logged list reads alphabetically.
			var sortedAfflictions = contents.OrderBy(x => x.name ).ToList();
			string finalText = "";
			// Builds one bullet per affliction. For example, one named Cold adds "- **Cold** - ",
			// then its Id and a newline. An empty list logs an empty string.
			sortedAfflictions.ForEach( x => finalText += "- **" + x.name +"** - " + x.Id + "\n" );
			Debug.Log(finalText);
		}
	}
}
