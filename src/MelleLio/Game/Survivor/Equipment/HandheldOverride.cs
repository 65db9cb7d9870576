/*
 * Identifies a handheld object by an item asset or a plain id string, and shows or hides its
 * renderers and particle effects together.
 */
using UnityEngine;

namespace MelleLio.Game.Survivor.Equipment
{
	public class HandheldOverride : MonoBehaviour
	{
		[SerializeField]
		private EquipmentItem referenceAsItem;

		[SerializeField]
		private string referenceAsId;

		public string Id
		{
			get
			{
				if (referenceAsItem != null)
				{
					return referenceAsItem.Id;
				}

				return referenceAsId;
			}
		}

		// Metody

		public void Toggle(bool visibility)
		{
			var renderers = GetComponentsInChildren<Renderer>();
			var particleSystems = GetComponentsInChildren<ParticleSystem>();

			foreach (var renderInstance in renderers)
			{
				renderInstance.enabled = visibility;
			}

			foreach (var particleInstance in particleSystems)
			{
				// Particles are stopped and cleared first, so showing the object restarts them
				// from empty.
				particleInstance.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

				if (visibility)
				{
					particleInstance.Play();
				}
			}
		}
	}
}
