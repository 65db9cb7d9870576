/*
 * Builds the controls settings list from the first action category and runs click-to-rebind on the
 * keyboard and mouse maps at the same time. OnRefresh rebuilds rows and separators from the
 * current maps. StartRemapping pauses the menu and, after a short delay, starts two input mappers.
 * A mapping on one device clears that action from the other device's map. When one mapper stops,
 * it stops the other and restores the menu. Apply saves, Cancel reloads the stored bindings or
 * falls back to defaults, and Defaults resets and then saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Rewired;
using Rewired.UI;
using Rewired.Demos;
using MelleLio.Engine.Localization;

public class UIMainMenuSettingsControls : MonoBehaviour {

	private Player player { 
		get 
		{ 
			return ReInput.players.GetPlayer ("Player"); 
		} 
	}

	/// <summary>
	/// Keyboard map in category 0, layout 0. It is null when there is no keyboard controller, and
	/// mouseMap follows the same rule for the mouse.
	/// </summary>
	private ControllerMap controllerMap { 
		get { 
			if (controller == null) return null; 
			return player.controllers.maps.GetMap (controller.type, controller.id, 0, 0); 
		} 
	}

	private Controller controller { 
		get 
		{ 
			return player.controllers.GetController (ControllerType.Keyboard, 0); 
		} 
	}

	private ControllerMap mouseMap { 
		get { 
			if (mouse == null) return null; 
			return player.controllers.maps.GetMap (mouse.type, mouse.id, 0, 0); 
		} 
	}

	private Controller mouse { 
		get 
		{ 
			return player.controllers.GetController (ControllerType.Mouse, 0); 
		} 
	}	private List<UISettingBinding> UIButtons { get; set; }
	public Button cancelButton;
	public Button applyButton;

	[Space]
	public GameObject buttonTemplate;
	public GameObject separatorTemplate;
	public GameObject buttonContainer;

	/// <summary>
	/// One mapper per device map; only the keyboard mapper gets the Escape filter.
	/// </summary>
	private InputMapper inputMapper = new InputMapper();
	private InputMapper inputMapperMouse = new InputMapper();

    public string bindingOverlayLocaleId;

    public string separatorGeneralLocaleId;
    public string separatorInterfaceLocaleId;

    public void OnRefresh()
	{
        // Cancel and Apply start out non-interactive and are switched on again when a remap starts
        // or an input is mapped.
        cancelButton.interactable = false;
        applyButton.interactable = false;

        bool flagSeparatorInterface = false;
        bool flagSeparatorCompanions = false;
        bool flagSeparatorShortcut = false;

        if (!ReInput.isReady)
			return;

		inputMapper.options.timeout = inputMapperMouse.options.timeout = 5f;
		inputMapperMouse.options.allowAxes = false;

		// Both mappers ignore mouse movement, and the mouse mapper rejects axes entirely, so only
		// discrete presses become bindings.
		inputMapper.options.ignoreMouseXAxis = inputMapperMouse.options.ignoreMouseXAxis = true;
		inputMapper.options.ignoreMouseYAxis = inputMapperMouse.options.ignoreMouseYAxis = true;
		inputMapper.options.allowKeyboardKeysWithModifiers = false;

		// For these four events, removing a handler before adding it keeps repeated refreshes from
		// attaching it twice.
		inputMapper.InputMappedEvent -= OnInputMapped;
		inputMapper.StoppedEvent -= OnKbStopped;
		inputMapperMouse.InputMappedEvent -= OnInputMapped;
		inputMapperMouse.StoppedEvent -= OnMouseStopped;

		inputMapper.InputMappedEvent += OnInputMapped;
		inputMapper.StoppedEvent += OnKbStopped;
		inputMapperMouse.InputMappedEvent += OnInputMapped;
		inputMapperMouse.StoppedEvent += OnMouseStopped;

		inputMapper.options.isElementAllowedCallback += OnIsElementAllowed;

		// Clear out the rows
		TransformUtil.DestroyAllChildren(buttonContainer.transform);
		// Create a new set of rows

		if (UIButtons == null)
		{
			UIButtons = new List<UISettingBinding>();
		}

        // PATCH
        CreateSeparator(separatorGeneralLocaleId, false);


        // The sorts are stable and put each earlier prefix first: movement_y, movement_x, motion_,
        // then the interaction_ names. Within that group the order is use, item_action, watch,
        // survey, compass, item_slot, and then any other interaction_ names. Names starting with
        // ui come last, and unmatched names keep their original relative order.
        foreach (var action in ReInput.mapping.ActionsInCategory(0)
            .OrderByDescending(x => x.name.StartsWith("movement_y"))
            .ThenByDescending(x => x.name.StartsWith("movement_x"))
            .ThenByDescending(x => x.name.StartsWith("motion_"))
            .ThenByDescending(x => x.name.StartsWith("interaction_"))
            .ThenByDescending(x => x.name.StartsWith("interaction_use"))
            .ThenByDescending(x => x.name.StartsWith("interaction_item_action"))
            .ThenByDescending(x => x.name.StartsWith("interaction_watch"))
            .ThenByDescending(x => x.name.StartsWith("interaction_survey"))
            .ThenByDescending(x => x.name.StartsWith("interaction_compass"))
            .ThenByDescending(x => x.name.StartsWith("interaction_item_slot"))
            .ThenBy(x => x.name.StartsWith("ui")))
            {
				// Skipped actions never reach the separator checks, so each header lands just
				// before the first row it introduces.
				if (!action.userAssignable)
					continue;

                // PATCH
                if (action.name.StartsWith("ui") && !flagSeparatorInterface)
                {
                    CreateSeparator(separatorInterfaceLocaleId, false);
                    flagSeparatorInterface = true;
                }

                // Because of the sort, interaction_ names outside the listed sub-prefixes come
                // after the item-slot divider.
                if (action.name.StartsWith("interaction") && !flagSeparatorCompanions)
                {
                    CreateSeparator("", true);
                    flagSeparatorCompanions = true;
                }

                if (action.name.StartsWith("interaction_item_slot") && !flagSeparatorShortcut)
                {
                    CreateSeparator("", true);
                    flagSeparatorShortcut = true;
                }

				// Axis actions get two rows, positive then negative, each labelled with its
				// direction name or the action name when that is empty. Button actions get one
				// positive row.
				if (action.type == InputActionType.Axis)
				{
					UIButtons.Add (CreateButton (
						action, 
						AxisRange.Positive, 
						!string.IsNullOrEmpty (action.positiveDescriptiveName) ? action.positiveDescriptiveName : action.descriptiveName
					));
					UIButtons.Add (CreateButton (
						action, 
						AxisRange.Negative, 
						!string.IsNullOrEmpty (action.negativeDescriptiveName) ? action.negativeDescriptiveName : action.descriptiveName
					));
				}
				else if (action.type == InputActionType.Button)
				{
					UIButtons.Add (CreateButton (
						action, 
						AxisRange.Positive, 
						action.descriptiveName
					));
				}
			}

		// Recomputes the layout immediately, so the new rows are sized without waiting for a later
		// frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate(buttonContainer.GetComponent<RectTransform>());
	}

	public void Apply()
	{
		Control.Instance.SaveConfig();
		OnRefresh();
	}

	public void Cancel()
	{
		// Discards unsaved remaps by reloading the stored bindings and then rebuilding the rows.
		if (!Control.Instance.LoadConfig())
		{
			// Load default bindings if there are no stored bindings
			Control.Instance.DefaultConfig();
		}
		OnRefresh();
	}

	public void Defaults()
	{
		Control.Instance.DefaultConfig();
		// Apply then persists the defaults and refreshes the rows.
		Apply();
	}


	/// <summary>
	/// Uses the first keyboard element for the action that shows in this range, or the first mouse
	/// element if there is none. That element's id, or -1, is passed to the row so a later remap
	/// replaces it, and its name becomes the binding text.
	/// </summary>
	private UISettingBinding CreateButton(InputAction action, AxisRange range, string name)
	{
		var gameObjectBinding = Instantiate(buttonTemplate, buttonContainer.transform);
		var binding = gameObjectBinding.GetComponent<UISettingBinding>();

		int actionElementMapToReplaceId = -1;
		string actionName = string.Empty;

		foreach (var actionElementMap in controllerMap.ElementMapsWithAction(action.id))
		{
			if (!actionElementMap.ShowInField(range))
				continue;
			actionName = actionElementMap.elementIdentifierName;
			actionElementMapToReplaceId = actionElementMap.id;
			break;
		}

		if (actionElementMapToReplaceId == -1)
		{
			foreach (var actionElementMap in mouseMap.ElementMapsWithAction(action.id))
			{
				if (!actionElementMap.ShowInField(range))
					continue;
				actionName = actionElementMap.elementIdentifierName;
				actionElementMapToReplaceId = actionElementMap.id;
				break;
			}
		}

		binding.UpdateBindingButton(
			new InputButton()
			{
				action = action,
				actionRange = range,	
			}, 
			actionElementMapToReplaceId
		);

		binding.nameLabel.text = LocalizationManager.GetString(name);
		binding.bindingLabel.text = actionName;

		if (string.IsNullOrEmpty(actionName))
		{
			binding.bindingLabel.text = "MISSING BINDING";
			binding.bindingLabel.color = Color.red;
		}

		return binding;
	}

    private void CreateSeparator(string stringLocale, bool smallFaded = false)
    {
        var gameObjectBinding = Instantiate(separatorTemplate, buttonContainer.transform);
        gameObjectBinding.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.GetString(stringLocale);

        // Faded dividers scale the image alpha and the height to 30%, so a 40 px divider at alpha
        // 1 becomes 12 px at alpha 0.3.
        if (smallFaded)
        {
            Color _color = gameObjectBinding.GetComponentInChildren<Image>().color;
            gameObjectBinding.GetComponentInChildren<Image>().color = new Color(_color.r, _color.g, _color.b, _color.a * 0.3f);

            RectTransform _rect = gameObjectBinding.GetComponent<RectTransform>();
            _rect.sizeDelta = new Vector2(_rect.sizeDelta.x, _rect.sizeDelta.y * 0.3f);
        }
    }

    public void StartRemapping(InputButton button, int actionElementMapToReplaceId)
	{
        cancelButton.interactable = true;
        applyButton.interactable = true;

        Control.Instance.PauseMenuTurnOff();

        Control.Instance.PauseMenuTurnOff();
        StartCoroutine(StartListeningDelayed(button, actionElementMapToReplaceId));
	}

	private IEnumerator StartListeningDelayed(InputButton button, int actionElementMapToReplaceId)
	{
		// The wait uses real time, so it still elapses when timeScale is 0.
		yield return new WaitForSecondsRealtime(0.1f);
		// Category-1 maps are disabled while listening; either stop handler turns them back on.
		player.controllers.maps.SetMapsEnabled(false, 1);
		// Both mappers listen at once for the same action and range, one on each device's map.
		inputMapper.Start(
			new InputMapper.Context()
			{
				actionId = button.action.id,
				controllerMap = controllerMap,
				actionRange = button.actionRange,
				actionElementMapToReplace = controllerMap.GetElementMap(actionElementMapToReplaceId)
			}
		);
		inputMapperMouse.Start(
			new InputMapper.Context()
			{
				actionId = button.action.id,
				controllerMap = mouseMap,
				actionRange = button.actionRange,
				actionElementMapToReplace = mouseMap.GetElementMap(actionElementMapToReplaceId),
			}
		);
		SetupOverlay(button);
	}
    /// <summary>
    /// Chooses the same direction-specific name the row uses, then inserts it in quotes followed by
    /// " - " as {0} of the overlay format.
    /// </summary>
    private void SetupOverlay(InputButton button)
    {
        string actionName = button.action.descriptiveName;

        if (button.action.type == InputActionType.Axis)
        {
            if (button.actionRange == AxisRange.Positive)
            {
                actionName = !string.IsNullOrEmpty(button.action.positiveDescriptiveName) ? button.action.positiveDescriptiveName : button.action.descriptiveName;
            }
            else
            {
                actionName = !string.IsNullOrEmpty(button.action.negativeDescriptiveName) ? button.action.negativeDescriptiveName : button.action.descriptiveName;
            }
        }
        
        Control.Instance.SetupRebindOverlay(string.Format(LocalizationManager.GetString(bindingOverlayLocaleId), "\"" + LocalizationManager.GetString(actionName) + "\" - "));
    }

	private void OnInputMapped(InputMapper.InputMappedEventData data)
	{
		// Mapping on one device deletes every element for this action from the other device's
		// first category-0 map, so the action ends up bound on only one device. For an axis action
		// this clears both directions on that other device.
		if (data.actionElementMap.controllerMap.controllerType == ControllerType.Mouse)
		{
			player.controllers.maps.GetFirstMapInCategory(controller, 0).DeleteElementMapsWithAction(data.actionElementMap.actionId);
		}
		else if (data.actionElementMap.controllerMap.controllerType == ControllerType.Keyboard)
		{
			player.controllers.maps.GetFirstMapInCategory(mouse, 0).DeleteElementMapsWithAction(data.actionElementMap.actionId);
		}

		// The refresh turns Cancel and Apply off, so they are switched back on after it.
		OnRefresh();

        cancelButton.interactable = true;
        applyButton.interactable = true;
    }

    /// <summary>
    /// Stopping one mapper stops the other, so a remap session ends on both devices together.
    /// </summary>
    private void OnKbStopped(InputMapper.StoppedEventData data)
	{
		player.controllers.maps.SetMapsEnabled(true, 1);
		Control.Instance.HideRebindOverlay();
		inputMapperMouse.Stop();

        Control.Instance.PauseMenuTurnOn();
	}

	private void OnMouseStopped(InputMapper.StoppedEventData data)
	{
		player.controllers.maps.SetMapsEnabled(true, 1);
		Control.Instance.HideRebindOverlay();
		inputMapper.Stop();
        
        Control.Instance.PauseMenuTurnOn();
    }

	private bool OnIsElementAllowed(ControllerPollingInfo info)
	{
		// Escape is never accepted as a binding. Instead it cancels listening, with the stop
		// deferred to the end of the frame rather than done inside the mapper's callback.
		if (info.controllerType == ControllerType.Keyboard && info.keyboardKey == KeyCode.Escape)
		{
			StartCoroutine(WaitMapperStop());
			return false;
		}
		return true;
	}

	private IEnumerator WaitMapperStop()
	{
		yield return new WaitForEndOfFrame();
		inputMapper.Stop();
		inputMapperMouse.Stop();
	}

	/// <summary>
	/// Identifies one row by its action and the half of its range; in CreateButton, button actions
	/// are always given Positive.
	/// </summary>
	public class InputButton
	{
		public InputAction action;
		public AxisRange actionRange;
	}
}
