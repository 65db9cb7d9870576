/*
 * Draws the survivor map screen and manages pushpins on it. OnSetup rebuilds the whole screen: it
 * destroys the old markers, shows map layers and connections according to owned equipment, and
 * places location, player and pin markers from world or stored positions. While the view is
 * visible, Update pans with the virtual mouse axes. On the pushpin action it edits the mapping
 * module's Pins, then calls OnSetup with SkipPositionNextReset set, so the rebuild keeps the
 * current pan and zoom. OnScroll handles zoom.
 */
using System;
using System.Collections.Generic;
using Doozy.Engine.UI;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Mapping;
using Rewired;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIMap : MonoBehaviour, IScrollHandler
{
	[Serializable]
	public class MapDescriptor
	{
		public EquipmentItem MapItemReference;

		public Image MapLayerOutline;

		public Image MapLayerGraphic;
	}

	[Serializable]
	public class MapConnection
	{
		public EquipmentItem sideOne;

		public EquipmentItem sideTwo;

		public GameObject graphic;
	}

	[Title("Component Settings", null, TitleAlignments.Left, true, true)]
	[SerializeField]
	private NotificationPing tabPing;

	[SerializeField]
	private float zoomSpeed;

	[SerializeField]
	private float zoomMax = 2f;

	[SerializeField]
	private RectTransform uiMapsContainer;

	[SerializeField]
	private Image uiImageCompass;

	[SerializeField]
	private RectTransform uiPlayerTransform;

	[SerializeField]
	private TextMeshProUGUI pinsUsedText;

	[SerializeField]
	private string pinsUsedTextFormat = "Pins Used {0}";

	[Title("Map Settings", null, TitleAlignments.Left, true, true)]
	[SerializeField]
	private List<MapDescriptor> maps;

	[SerializeField]
	private List<MapConnection> connections;

	[SerializeField]
	private List<string> questTriggers;

	[Title("Location Settings", null, TitleAlignments.Left, true, true)]
	[SerializeField]
	private Sprite locationIconFallback;

	[SerializeField]
	private Color locationIconTintFallback = Color.white;

	[SerializeField]
	private Sprite locationIconPin;

	[SerializeField]
	private RectTransform locationContainer;

	[SerializeField]
	private GameObject locationTemplate;

	public float ZoomSpeed => zoomSpeed;

	public float ZoomMax => zoomMax;

	public RectTransform UiMapsContainer => uiMapsContainer;

	public Image UiImageCompass => uiImageCompass;

	public RectTransform UiPlayerTransform => uiPlayerTransform;

	public Sprite LocationIconFallback => locationIconFallback;

	public Color LocationIconTintFallback => locationIconTintFallback;

	public RectTransform LocationContainer => locationContainer;

	public GameObject LocationTemplate => locationTemplate;

	private SurvivorMapping SurvivorMappingInstance { get; set; }

	private UIView MappingView { get; set; }

	private bool SkipPositionNextReset { get; set; }

	/// <summary>
	/// Matches Pins index for index, with null for empty slots. It is created only in OnSetup, so
	/// the pushpin branch of Update relies on OnSetup having run first.
	/// </summary>
	private List<RectTransform> PinInstances { get; set; }

	public void OnSetup()
	{
		int pinsPlaced = 0;
		// The mapping module and the parent view are fetched lazily, so OnSetup works even when it
		// runs before Update.
		if (SurvivorMappingInstance == null)
		{
			SurvivorMappingInstance = SurvivorCore.InstanceMappingModule;
		}
		if (MappingView == null)
		{
			MappingView = GetComponentInParent<UIView>();
		}
		// Zeroing the ping count before SetupPings hides the tab badge whenever the map is
		// rebuilt.
		SurvivorMappingInstance.InterfacePings = 0;
		SetupPings();
		// The usable pin count is the smaller of owned pushpin items and pushpin colour entries.
		// For example, 5 owned and 3 colours gives 3.
		int pinCapacity = Mathf.Min(SurvivorEquipment.Instance.CountItem(SurvivorMappingInstance.pushpinReference), SurvivorMappingInstance.pushpinInstances.Count);
		questTriggers.ForEach(delegate(string x)
		{
			QuestManager.Instance.OnObjectiveCustomTriggerTracked(x);
		});
		uiImageCompass.enabled = true;
		// Each earlier marker is removed here, including the temporary object that Update creates
		// to convert a click.
		for (int i = locationContainer.childCount - 1; i >= 0; i--)
		{
			UnityEngine.Object.Destroy(locationContainer.GetChild(i).gameObject);
		}
		foreach (MapDescriptor map in maps)
		{
			bool hasMap = SurvivorEquipment.Instance.ContainsItem(map.MapItemReference);
			map.MapLayerGraphic.gameObject.SetActive(hasMap);
			map.MapLayerOutline.gameObject.SetActive(hasMap);
		}
		foreach (MapConnection connection in connections)
		{
			bool enabled = SurvivorEquipment.Instance.ContainsItem(connection.sideOne) || SurvivorEquipment.Instance.ContainsItem(connection.sideTwo);
			connection.graphic.gameObject.SetActive(enabled);
		}
		foreach (SurvivorMappingLocation locationInstance in SurvivorMappingInstance.LocationInstances)
		{
			bool missingMapPiece = false;
			if (locationInstance.ActualLocationStatus == SurvivorMappingLocation.LocationState.Hidden)
			{
				continue;
			}
			// A location tied to an unowned map piece is skipped unless its LocationStatus is
			// Hidden. In that case it is still drawn, but only in the discovered style with no
			// label.
			if (locationInstance.MapPiece != null && !SurvivorEquipment.Instance.ContainsItem(locationInstance.MapPiece))
			{
				if (locationInstance.LocationStatus != SurvivorMappingLocation.LocationState.Hidden)
				{
					continue;
				}
				missingMapPiece = true;
			}
			GameObject locationObject = UnityEngine.Object.Instantiate(locationTemplate, locationContainer);
			RectTransform locationRect = locationObject.GetComponent<RectTransform>();
			// World X/Z divided by half the map bounds gives -1..1 for points inside bounds
			// centred on the origin; this is then scaled by half the container size. For example,
			// x 500 with MapBounds.x 2000 gives 0.5, which a 1000-wide container places at 250.
			Vector2 normalizedLocation = new Vector2(locationInstance.transform.position.x / (SurvivorMappingInstance.MapBounds.x / 2f), locationInstance.transform.position.z / (SurvivorMappingInstance.MapBounds.y / 2f));
			locationRect.anchoredPosition = new Vector2(normalizedLocation.x * locationContainer.rect.width / 2f, normalizedLocation.y * locationContainer.rect.height / 2f);
			if (locationInstance.ActualLocationStatus == SurvivorMappingLocation.LocationState.Revealed && !missingMapPiece)
			{
				// The sprite and the tint both fall back only when IconVisited is null, so
				// IconVisitedTint is ignored when there is no visited icon.
				locationObject.GetComponentInChildren<Image>().sprite = ((locationInstance.IconVisited == null) ? locationIconFallback : locationInstance.IconVisited);
				locationObject.GetComponentInChildren<Image>().color = ((locationInstance.IconVisited == null) ? locationIconTintFallback : locationInstance.IconVisitedTint);
				locationObject.GetComponentInChildren<TextMeshProUGUI>().text = (locationInstance.HideLabel ? string.Empty : LocalizationManager.GetString(locationInstance.LocationName));
			}
			else if (locationInstance.ActualLocationStatus == SurvivorMappingLocation.LocationState.Discovered || missingMapPiece)
			{
				locationObject.GetComponentInChildren<Image>().sprite = locationInstance.IconDiscovered;
				locationObject.GetComponentInChildren<Image>().color = locationInstance.IconDiscoveredTint;
				locationObject.GetComponentInChildren<TextMeshProUGUI>().text = string.Empty;
			}
		}
		Vector2 normalizedPlayer = new Vector2(SurvivorMappingInstance.transform.position.x / (SurvivorMappingInstance.MapBounds.x / 2f), SurvivorMappingInstance.transform.position.z / (SurvivorMappingInstance.MapBounds.y / 2f));
		UiPlayerTransform.anchoredPosition = new Vector2(normalizedPlayer.x * locationContainer.rect.width / 2f, normalizedPlayer.y * locationContainer.rect.height / 2f);
		UiPlayerTransform.GetComponent<Image>().enabled = true;
		// SkipPositionNextReset is set by pin edits and cleared after a single use.
		if (!SkipPositionNextReset)
		{
			uiMapsContainer.localScale = new Vector3(ZoomMax, ZoomMax, ZoomMax);
			// Turns the player marker's offset from the container centre into a 0..1 scroll
			// position, scaling the offset by fixed factors per axis. A player at anchored (0,0)
			// gives (0.5,0.5).
			Vector2 normalizedPosition = new Vector2((1.45f * UiPlayerTransform.anchoredPosition.x + uiMapsContainer.rect.width / 2f) / uiMapsContainer.rect.width, (1.25f * UiPlayerTransform.anchoredPosition.y + uiMapsContainer.rect.height / 2f) / uiMapsContainer.rect.height);
			GetComponent<ScrollRect>().normalizedPosition = normalizedPosition;
		}
		SkipPositionNextReset = false;
		PinInstances = new List<RectTransform>();
		for (int i = 0; i < pinCapacity; i++)
		{
			// Stored pins outside this fixed window are reset to zero, which marks the slot as
			// empty. For example, x 1100 gives |1200| > 1150 and is cleared, while x -1200 gives
			// 1100 and is kept.
			if (Mathf.Abs(SurvivorMappingInstance.Pins[i].y) > 880f || Mathf.Abs(SurvivorMappingInstance.Pins[i].x + 100f) > 1150f)
			{
				SurvivorMappingInstance.Pins[i] = Vector2.zero;
			}
			Vector2 pinPosition = SurvivorMappingInstance.Pins[i];
			// A null is added for every slot to keep indices aligned with Pins. Vector2.zero marks
			// an empty slot, so a pin at exactly zero cannot be kept.
			PinInstances.Add(null);
			if (!(pinPosition == Vector2.zero))
			{
				GameObject pinObject = UnityEngine.Object.Instantiate(locationTemplate, locationContainer);
				RectTransform pinRect = pinObject.GetComponent<RectTransform>();
				PinInstances[i] = pinRect;
				pinsPlaced++;
				pinRect.anchoredPosition = pinPosition;
				pinObject.GetComponentInChildren<Image>().sprite = locationIconPin;
				pinObject.GetComponentInChildren<Image>().color = SurvivorMappingInstance.pushpinInstances[i];
				pinObject.GetComponentInChildren<TextMeshProUGUI>().text = string.Empty;
			}
		}
		// The localized format gets placed/capacity as one string, for example "2/3".
		pinsUsedText.text = string.Format(LocalizationManager.GetString(pinsUsedTextFormat), pinsPlaced + "/" + pinCapacity);
	}

	private void Update()
	{
		if (MappingView == null)
		{
			MappingView = GetComponentInParent<UIView>();
		}
		// The cursor is locked only while a joystick was the latest controller and the view is
		// fully Visible. Otherwise it is unlocked every frame.
		if (Control.GetLatestController()?.type == ControllerType.Joystick && MappingView.Visibility == VisibilityState.Visible)
		{
			Control.LockCursor();
		}
		else
		{
			Control.UnlockCursor();
		}
		if (MappingView.Visibility != VisibilityState.Visible)
		{
			return;
		}
		Mouse mouse = ReInput.controllers.Mouse;
		ScrollRect scrollRect = GetComponent<ScrollRect>();
		// At full deflection, the virtual mouse axes pan half of the normalized scroll range per
		// second.
		scrollRect.horizontalNormalizedPosition += Control.ListenAxis("virtualmouse_horizontal") * Time.deltaTime * 0.5f;
		scrollRect.verticalNormalizedPosition += Control.ListenAxis("virtualmouse_vertical") * Time.deltaTime * 0.5f;
		if (!Control.ListenActionEnd("ui_map_pushpin"))
		{
			return;
		}
		// The pushpin action within 32 units of an existing pin's position removes that pin and
		// rebuilds. The search stops at the first match, starting from the last index.
		for (int i = PinInstances.Count - 1; i >= 0; i--)
		{
			if (!(PinInstances[i] == null) && Vector2.Distance(mouse.screenPosition, PinInstances[i].position) < 32f)
			{
				SurvivorMappingInstance.Pins[i] = Vector2.zero;
				SkipPositionNextReset = true;
				OnSetup();
				return;
			}
		}
		// Free pins are the OnSetup capacity minus every non-zero entry in Pins. A new pin is
		// placed only when this is positive.
		if (Mathf.Min(SurvivorEquipment.Instance.CountItem(SurvivorMappingInstance.pushpinReference), SurvivorMappingInstance.pushpinInstances.Count) - SurvivorMappingInstance.Pins.FindAll((Vector2 x) => x != Vector2.zero).Count > 0)
		{
			// The marker is parented to the location container, so after its position is set to
			// the mouse, anchoredPosition gives the click in container coordinates. OnSetup then
			// destroys it along with the other markers.
			RectTransform pinRect = UnityEngine.Object.Instantiate(locationTemplate, locationContainer).GetComponent<RectTransform>();
			pinRect.position = mouse.screenPosition;
			int freeIndex = SurvivorMappingInstance.Pins.FindIndex((Vector2 x) => x == Vector2.zero);
			SurvivorMappingInstance.Pins[freeIndex] = pinRect.anchoredPosition;
			SkipPositionNextReset = true;
			OnSetup();
		}
	}

	void IScrollHandler.OnScroll(PointerEventData eventData)
	{
		float scale = uiMapsContainer.localScale.x;
		scale += ZoomSpeed * eventData.scrollDelta.y;
		// Each scroll step changes the zoom by ZoomSpeed, within 0.8..ZoomMax. For example, scale
		// 1.0 with speed 0.1 and one step up gives 1.1.
		scale = Mathf.Clamp(scale, 0.8f, ZoomMax);
		uiMapsContainer.localScale = new Vector3(scale, scale, scale);
	}

	public void SetupPings()
	{
		if (SurvivorMappingInstance == null)
		{
			SurvivorMappingInstance = SurvivorCore.InstanceMappingModule;
		}
		// The badge is shown only while InterfacePings is above zero, and the count is passed on
		// in either case.
		tabPing.gameObject.SetActive(SurvivorMappingInstance.InterfacePings > 0);
		tabPing.SetNumber(SurvivorMappingInstance.InterfacePings);
	}
}
