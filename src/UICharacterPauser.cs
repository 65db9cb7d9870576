/*
 * Pauses the SurvivorCore while the character UIView is Visible or Showing, and unpauses it when
 * the view leaves those states. Update polls the view each frame and acts only when the state
 * changes. The core reference is set on enable and cleared on disable.
 */
using Doozy.Engine.UI;
using MelleLio.Game.Survivor;
using Sirenix.OdinInspector;
using UnityEngine;

public class UICharacterPauser : MonoBehaviour
{
	[SerializeField]
	[ReadOnly]
	private SurvivorCore survivorCoreInstance;

	public UIView canvasCharacter;

	public SurvivorCore SurvivorCoreInstance
	{
		get
		{
			return survivorCoreInstance;
		}
		set
		{
			survivorCoreInstance = value;
		}
	}

	public bool LastVisibilityState { get; set; }

	private void OnEnable()
	{
		SurvivorCoreInstance = SurvivorCore.Instance;
	}

	private void OnDisable()
	{
		SurvivorCoreInstance = null;
	}

	private void Update()
	{
		bool visible = canvasCharacter.Visibility == VisibilityState.Visible || canvasCharacter.Visibility == VisibilityState.Showing;
		// LastVisibilityState starts false, so a view that is already showing causes a pause on
		// the first frame.
		if (visible != LastVisibilityState)
		{
			if (visible)
			{
				OnPauseSurvivor();
			}
			else
			{
				OnUnpauseSurvivor();
			}
			LastVisibilityState = visible;
		}
	}

	public void OnPauseSurvivor()
	{
		if (base.enabled)
		{
			SurvivorCoreInstance.Pause(true);
		}
	}

	public void OnUnpauseSurvivor()
	{
		if (base.enabled)
		{
			SurvivorCoreInstance.UnPause();
		}
	}
}
