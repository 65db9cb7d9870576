/*
 * Runs the grid backpack screen. OnRefresh(int) rebuilds one category from scratch. It shows one
 * slot widget per occupied grid cell, stretched over the item's footprint, colors the cells under
 * items, and spawns extra output slots that follow world positions. Update moves those output
 * widgets every frame and handles the sort input. Drag code asks GetDragTargetTypeAt where a
 * dragged item would land. The contextual menu, the weight label and the notification badges are
 * also driven from here. LastCategory and LastOutputDescriptors are shared state that most methods
 * read, so OnRefresh(int) has to set them before the other calls rely on them.
 */
using System.Collections.Generic;
using Doozy.Engine.UI;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace MelleLio.UI.Character
{
    public class UIInventory : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it points to the last inventory that woke.
        /// </summary>
        public static UIInventory instance;
        
        #region Public Properties

        /// <summary>
        /// -1 means no override. OnRefresh() uses any other value once, and OnRefresh(int) resets
        /// it back to -1.
        /// </summary>
        public int OverrideCategory { get; set; } = -1;
        
        public SurvivorEquipment SurvivorEquipmentInstance { get; private set; }
        public EquipmentItem.BackpackCategory LastCategory { get; private set; }
        /// <summary>
        /// Null means there are no output slots. Update, GetDragTargetTypeAt and GetOutputAt all
        /// skip it when it is null.
        /// </summary>
        public List<InventoryOutputDescriptor> LastOutputDescriptors { get; private set; }
        /// <summary>
        /// A one-shot callback: OnInventoryDisappear calls it and then clears it.
        /// </summary>
        public UnityAction OnCloseAction { get; set; }
        /// <summary>
        /// While true, HideContextualOverlay does nothing, and SetupContextualOverlay ignores new
        /// requests as long as the menu object is active.
        /// </summary>
        public bool FreezeContextualOverlay { get; set; }
        /// <summary>
        /// While true, SetupContextualOverlay returns at once.
        /// </summary>
        public bool DisableContextualOverlay { get; set; }
        public CanvasScaler CanvasScaler { get; private set; }

        #endregion
        #region Public Fields

        [Space][SerializeField] public List<InventoryCategoryDescriptor> categories;
        [SerializeField] public UIInventoryContextualMenu contextualMenu;
        [SerializeField] public GameObject tabsMenu;
        [SerializeField] public UIView doozyView;
        [SerializeField] public TextMeshProUGUI labelWeight;
        
        [SerializeField]
        public Color labelWeightOkay = Color.white;

        [SerializeField]
        public Color labelWeightOver = Color.red;

        [Space][SerializeField] public Color foodTintColorRaw = Color.white;
        [SerializeField] public Color foodTintColorCooked = Color.white;
        [SerializeField] public Color foodTintColorBurned = Color.white;
        [SerializeField] public Color foodTintColorSpoiled = Color.white;

        [Space][SerializeField]
        public GameObject outputSlotTemplate;

        [SerializeField]
        public RectTransform outputSlotContainer;
        
        [SerializeField]
        public RectTransform dropSlotContainer;

        [Space][SerializeField]
        public Color previewColorInvalid = Color.red;

        [SerializeField]
        public Color previewColorEmpty = Color.white;

        [SerializeField]
        public Color previewColorSelf = Color.blue;
        #endregion

        [Space][SerializeField]
        public NotificationPing notificationPingGlobal;
        
        [System.Serializable]
        public class InventoryCategoryDescriptor
        {
            [SerializeField] public EquipmentItem.BackpackCategory category;
            [SerializeField] public GameObject backpackCategoryRoot;
            [SerializeField] public Button categoryButton;
            [SerializeField] public List<UIInventorySlot> backpackCategorySlots;
            [SerializeField] public List<Image> backpackCategoryImages;
            [SerializeField] public GameObject previewObject;
            [Space]
            [SerializeField] public Vector2 defaultPosition;
            /// <summary>
            /// The size of one grid cell. An item's widget is this size multiplied by the item's
            /// footprint.
            /// </summary>
            [SerializeField] public Vector2 defaultSizes = new Vector2(100f, 100f);
            [SerializeField] public float minRotation = -180f;
            [SerializeField] public float maxRotation = 180f;
        }
        
        /// <summary>
        /// An item slot outside the grid, anchored to a world position. OnRefresh spawns its widget
        /// into currentSpawned, and Update moves that widget and copies progressor into its fill
        /// amount every frame.
        /// </summary>
        public class InventoryOutputDescriptor
        {
            public Vector3 worldPos;
            public GameObject currentSpawned;
            public List<EquipmentItemRuntime> currentInstance;
            public string identifier;
            public bool dragLocked;
            public bool actionLocked;
            public IInventorySlotIOHandler handler;
            public float progressor;
            public string label;
            public bool allowStack;
         
            public InventoryOutputDescriptor()
            {
                currentInstance = new List<EquipmentItemRuntime>();
            }
          
            /// <summary>
            /// Projects worldPos to the screen and compares distance in pixels. With the default
            /// radius of 64, a point 50 px away is a hit and one 64 px away is not.
            /// </summary>
            public bool InBounds(Vector3 screenPoint, float radius = 64f)
            {
                var worldToScreenPoint = SurvivorCore.Instance.CameraInstance.WorldToScreenPoint(worldPos);
                return Vector3.Distance(screenPoint, worldToScreenPoint) < radius;
            }
        }
        
        /// <summary>
        /// Both this view's hide and the parent view's hide call OnInventoryDisappear. Because the
        /// callback is cleared after its first run, it still runs only once when both fire.
        /// </summary>
        private void Awake()
        {
            instance = this;
            if (doozyView == null)
            {
                doozyView = GetComponent<UIView>();
            }

            CanvasScaler = GetComponentInParent<CanvasScaler>();
            doozyView.HideBehavior.OnStart.Event.AddListener(OnInventoryDisappear);
            GetComponentInParent<UIView>().HideBehavior.OnStart.Event.AddListener(OnInventoryDisappear);
        }
        
        /// <summary>
        /// Keeps each spawned output widget over its world point as the camera moves, and updates
        /// its progress fill.
        /// </summary>
        private void Update()
        {
            if (LastOutputDescriptors != null)
            {
                foreach (var outputDescriptor in LastOutputDescriptors)
                {
                    if (outputDescriptor.currentSpawned)
                    {
                        outputDescriptor.currentSpawned.transform.position = SurvivorCore.Instance.CameraInstance.WorldToScreenPoint(outputDescriptor.worldPos);
                        // Inactive children are included, because an output slot is disabled when
                        // it holds no items.
                        outputDescriptor.currentSpawned.GetComponentInChildren<UIInventorySlot>(true).progressor.fillAmount = outputDescriptor.progressor;  
                    }
                }
            }

            if (doozyView.IsVisible)
            {
                // Sorting happens only while the inventory is visible and the contextual menu is
                // fully hidden.
                if (Control.ListenActionStart("ui_sort") && contextualMenu.GetComponent<UIView>().Visibility == VisibilityState.NotVisible)
                {
                    SortCurrent();
                }
            }
        }

        public void OnInventoryDisappear()
        {
            if (OnCloseAction == null)
            {
                return;
            }

            OnCloseAction();
            OnCloseAction = null;
        }

        public void SetInteractableListener(UnityAction action)
        {
            OnCloseAction = action;
        }

        /// <summary>
        /// This only stores the list. The widgets are spawned by the next OnRefresh(int);
        /// OnRefresh() would clear the list first.
        /// </summary>
        public void SetInventoryOutputs(List<InventoryOutputDescriptor> inventoryOutputDescriptors)
        {
            LastOutputDescriptors = inventoryOutputDescriptors;
        }
        
        /// <summary>
        /// Clears the outputs and the close callback, then opens the override category if one is
        /// set. Otherwise it reopens LastCategory, but any category below Tool is raised to Tool.
        /// </summary>
        public void OnRefresh()
        {
            SetInventoryOutputs(null);
            SetInteractableListener(null);

            if (OverrideCategory != -1)
            {
                OnRefresh(OverrideCategory);
            }
            else
            {
                OnRefresh((int)(LastCategory < EquipmentItem.BackpackCategory.Tool ? EquipmentItem.BackpackCategory.Tool : LastCategory));
            }
        }
        
        /// <summary>
        /// The int is cast to BackpackCategory. LastCategory and SurvivorEquipmentInstance are set
        /// first because ToggleSlotsPreview, UpdateWeights and SetupPreviewAt read them.
        /// </summary>
        public void OnRefresh(int categoryIdx)
        {
            var category = (EquipmentItem.BackpackCategory)categoryIdx;
            OverrideCategory = -1;
            
            SurvivorEquipmentInstance = SurvivorEquipment.Instance;
            LastCategory = category;

            ToggleSlotsPreview(false);
            UpdateWeights();
            
            // Both flags are cleared before HideContextualOverlay, so a frozen menu from an
            // earlier view is hidden too.
            DisableContextualOverlay = false;
            FreezeContextualOverlay = false;
            HideContextualOverlay();

            tabsMenu.SetActive(true);

            categories
                .ForEach(x =>
                {
                    if (x.category == category)
                    {
                        x.backpackCategoryRoot.SetActive(true);
                        x.backpackCategoryRoot.GetComponent<UIView>().Show(false);
                    }
                    else
                    {
                        x.backpackCategoryRoot.GetComponent<UIView>().Hide(false);
                    }

                    // The tab of the shown category is the one that cannot be clicked.
                    x.categoryButton.interactable = !(x.category == category);
                });

            GetComponentInChildren<UIInventoryTabs>().CurrentButton = categories.FindIndex(x => x.category == category);
            var currentContext = categories.Find(x => x.category == category);
            
            // Resets every cell: hidden, one cell in size, initialized with its own index, and
            // colored previewColorEmpty by SetupPreviewAt.
            for (var i = 0; i < currentContext.backpackCategorySlots.Count; i++)
            {
                currentContext.backpackCategorySlots[i].gameObject.SetActive(false);
                currentContext.backpackCategoryImages[i].enabled = true;
                currentContext.backpackCategorySlots[i].GetComponent<RectTransform>().sizeDelta = new Vector2(currentContext.defaultSizes.x, currentContext.defaultSizes.y);
                
                currentContext.backpackCategorySlots[i].Initialize(i, true, this);
                SetupPreviewAt(i, true);
            }

            var items = SurvivorEquipmentInstance.GetAllItemsOfCategory(category);
            var categoryContainer = SurvivorEquipmentInstance.GetCategoryFor(category);
            
            for (var i = 0; i < items.Count; i++)
            {
                // Row-major index of the item's top-left cell; with slotsX 6, an item at x=2, y=1
                // uses slot 8. Only that slot is shown, sized to cover the footprint; a 2x3 item
                // with 100x100 cells becomes 200x300.
                var idx = items[i].inventoryGridPositionY * categoryContainer.slotsX + items[i].inventoryGridPositionX;
                var rectTransform = currentContext.backpackCategorySlots[idx].GetComponent<RectTransform>();
                rectTransform.anchoredPosition = currentContext.backpackCategorySlots[idx].initialPosition;
                rectTransform.sizeDelta = new Vector2(currentContext.defaultSizes.x * items[i].Reference.backpackSizeX, currentContext.defaultSizes.y * items[i].Reference.backpackSizeY);
                
                currentContext.backpackCategorySlots[idx].gameObject.SetActive(true);
                currentContext.backpackCategorySlots[idx].AddItem(items[i]);
                // Colors every cell under the item with previewColorInvalid, which marks those
                // cells as occupied.
                SetupPreviewAt(idx, false);
            }
            
            // Output widgets are rebuilt on every refresh. currentSpawned is pointed at the new
            // widget so Update moves the right object.
            TransformUtil.DestroyAllChildren(outputSlotContainer);
            if (LastOutputDescriptors != null)
            {
                foreach (var outputDescriptor in LastOutputDescriptors)
                {
                    var spawned = Object.Instantiate(outputSlotTemplate, outputSlotContainer);
                    outputDescriptor.currentSpawned = spawned;
                    var inventorySlot =  spawned.GetComponentInChildren<UIInventorySlot>();
                    
                    inventorySlot.Initialize(-1, false, this);
                    inventorySlot.NonInventoryDescriptor = outputDescriptor;
                    inventorySlot.NonInventoryLabel.text = outputDescriptor.label;

                    // Null entries are skipped. A descriptor with no items keeps its widget but
                    // hides the slot inside it.
                    if (outputDescriptor.currentInstance != null && outputDescriptor.currentInstance.Count > 0)
                    {
                        for (int i = 0; i < outputDescriptor.currentInstance.Count; i++)
                        {
                            if (outputDescriptor.currentInstance[i] != null)
                            {
                                inventorySlot.AddItem(outputDescriptor.currentInstance[i]);    
                            }
                        }
                        inventorySlot.gameObject.SetActive(true);
                    }
                    else
                    {
                        inventorySlot.gameObject.SetActive(false);
                    }
                }
            }

            // Opening a category clears that category's pings before SetupPings counts the badges
            // again.
            categoryContainer.InterfacePings.Clear();
            SetupPings();

            // Updates the canvases now, so the slot positions used by the hit tests match the new
            // layout.
            Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// Sorts the stored grid for the shown category and then rebuilds the view of that same
        /// category.
        /// </summary>
        public void SortCurrent()
        {
            SurvivorEquipmentInstance.SortGrid(LastCategory);
            OnRefresh((int)LastCategory);
        }

        /// <summary>
        /// offset is added in kilograms before any pound conversion. For example, 12.34 kg of 30 kg
        /// shows "12.3/30", because the maximum drops a trailing .0. The chosen UnitsUtils format
        /// receives that text as its {0}. The color follows OverWeight and does not use the offset.
        /// </summary>
        public void UpdateWeights(float offset = 0f)
        {
            var weight = SurvivorEquipmentInstance.ItemsGetWeight() + offset;
            weight = UnitsUtils.Instance.Imperial ? UnitsUtils.KiloToPound(weight) : weight;
            var maxWeight = SurvivorEquipmentInstance.MaxWeight;
            maxWeight = UnitsUtils.Instance.Imperial ? UnitsUtils.KiloToPound(maxWeight) : maxWeight;
            var weightString = weight.ToString("0.0") + "/" + maxWeight.ToString("0.#");
            var labelFormat =  UnitsUtils.Instance.Imperial ? UnitsUtils.Instance.WeightImperialFormatLocaleId : UnitsUtils.Instance.WeightMetricFormatLocaleId;
            labelWeight.text = string.Format(labelFormat, weightString);
            labelWeight.color = SurvivorEquipmentInstance.OverWeight ? labelWeightOver : labelWeightOkay;
        }
        
        /// <summary>
        /// A locked menu never expands. The menu is placed 7 px right of the slot's width and half
        /// its height down. An expanded menu sets the freeze flag, so it stays open until the flag
        /// is cleared.
        /// </summary>
        public void SetupContextualOverlay(UIInventorySlot slot, bool expand, bool locked = false)
        {
            if (DisableContextualOverlay)
            {
                return;
            }
            
            if (FreezeContextualOverlay && contextualMenu.gameObject.activeSelf)
            {
                return;
            }
            
            if (locked)
            {
                expand = false;
            }

            var rect = RectTransformToScreenSpace(slot.rectTransform, Vector2.one);
            
            contextualMenu.GetComponent<UIView>().Show(false);
            contextualMenu.GetComponent<Canvas>().sortingOrder = 350;
            contextualMenu.transform.position = slot.transform.position + new Vector3(rect.width + 7f, -rect.height / 2f, 0f);
            contextualMenu.Setup(slot, expand, locked);

            FreezeContextualOverlay = expand;
        }

        public void HideContextualOverlay()
        {
            if (FreezeContextualOverlay)
            {
                return;
            }
            
            contextualMenu.GetComponent<UIView>().Hide(false);
        }

        public void ToggleSlotsPreview(bool value)
        {
            var currentContext = categories.Find(x => x.category == LastCategory);
            if (currentContext.previewObject)
            {
                currentContext.previewObject.SetActive(value);
            }
        }

        /// <summary>
        /// The color depends on value and self: false gives previewColorInvalid, true with self
        /// gives previewColorSelf, and true alone gives previewColorEmpty. An empty slot colors
        /// only its own cell. Otherwise the whole footprint is colored; with slotsX 6, a 2x2 item
        /// at (2,1) colors cells 8, 9, 14 and 15.
        /// </summary>
        public void SetupPreviewAt(int index, bool value, bool self = false)
        {
            var currentContext = categories.Find(x => x.category == LastCategory);
            var categoryContainer = SurvivorEquipmentInstance.GetCategoryFor(LastCategory);

            var itemList = currentContext.backpackCategorySlots[index].itemInstance;
            var previewValue = value ? self ? previewColorSelf : previewColorEmpty : previewColorInvalid;

            if (itemList.Count == 0)
            {
                currentContext.backpackCategoryImages[index].color = previewColorEmpty;
                return;
            }
            
            for (var i = itemList[0].inventoryGridPositionY; i < itemList[0].inventoryGridPositionY + itemList[0].Reference.backpackSizeY; i++)
            {
                for (var j = itemList[0].inventoryGridPositionX; j < itemList[0].inventoryGridPositionX + itemList[0].Reference.backpackSizeX; j++)
                {
                    var targetIdx = i * categoryContainer.slotsX + j;
                    currentContext.backpackCategoryImages[targetIdx].color = previewValue;
                }
            }
        }
        
        /// <summary>
        /// Checks in priority order: output slots, then grid cells, then the drop area, and
        /// otherwise Discard. The dragged slot must hold at least one item, because its size is
        /// read from itemInstance[0].
        /// </summary>
        public DragTargetType GetDragTargetTypeAt(Vector3 position, UIInventorySlot slotInstance, out UIInventorySlot other)
        {
            var scaleFactor = CanvasScaler.scaleFactor;
            var currentContext = categories.Find(x => x.category == LastCategory);
            var categoryContainer = SurvivorEquipmentInstance.GetCategoryFor(LastCategory);

            if (LastOutputDescriptors != null)
            {
                foreach (var outputDescriptor in LastOutputDescriptors)
                {
                    if (outputDescriptor.InBounds(position))
                    {
                        other = null;
                        return DragTargetType.Output;
                    }
                }
            }
            
            for (var i = 0; i < currentContext.backpackCategorySlots.Count; i++)
            {
                var rect = currentContext.backpackCategorySlots[i].GetComponent<RectTransform>();
                if (InSlotBounds(rect, position))
                {
                    // Centers the item on the cell under the pointer and clamps it so it fits the
                    // grid. With slotsX 6, slotsY 4 and a 2x2 item over cell 11 (x 5, y 1), the
                    // result is x 4, y 0, so the target is cell 4.
                    var currentX = i % categoryContainer.slotsX;
                    var currentY = i / categoryContainer.slotsX;

                    currentX -= (slotInstance.itemInstance[0].Reference.backpackSizeX) / 2;
                    var fY = (slotInstance.itemInstance[0].Reference.backpackSizeY) / 2;
                    var currentYMinusHalfCount = currentY - fY;
                    
                    currentX = Mathf.Clamp(currentX, 0, categoryContainer.slotsX - slotInstance.itemInstance[0].Reference.backpackSizeX);
                    var newIdx = Mathf.Clamp(currentYMinusHalfCount, 0, categoryContainer.slotsY - slotInstance.itemInstance[0].Reference.backpackSizeY) * categoryContainer.slotsX + currentX;
                    
                    other = currentContext.backpackCategorySlots[newIdx];
                    return DragTargetType.InventorySlot;
                }
            }
            
            if (InDropBounds(position))
            {
                other = null;
                return DragTargetType.Drop;
            }

            other = null;
            return DragTargetType.Discard;
        }

        /// <summary>
        /// Returns the first output within InBounds' default radius, using the same test as
        /// GetDragTargetTypeAt.
        /// </summary>
        public InventoryOutputDescriptor GetOutputAt(Vector3 position)
        {
            if (LastOutputDescriptors != null)
            {
                foreach (var inventoryOutputDescriptor in LastOutputDescriptors)
                {
                    if (inventoryOutputDescriptor.InBounds(position))
                    {
                        return inventoryOutputDescriptor;
                    }
                }
            }

            return null;
        }
        
        /// <summary>
        /// Dividing defaultSizes by sizeDelta undoes the footprint stretch, so only one cell is
        /// tested. For example, a 200x300 slot with 100x100 cells uses a scale of (0.5, 0.33). The
        /// area runs right of and below the rect's position.
        /// </summary>
        private bool InSlotBounds(RectTransform rect, Vector3 position)
        {
            var currentContext = categories.Find(x => x.category == LastCategory);
            var scale = currentContext.defaultSizes / rect.sizeDelta;
            
            var rt = RectTransformToScreenSpace(rect, scale);
            return rect.position.x < position.x && position.x < rect.position.x + rt.width &&
                   rect.position.y - rt.height < position.y && position.y < rect.position.y;
        }
        
        /// <summary>
        /// The area runs right of and above the container's position.
        /// </summary>
        private bool InDropBounds(Vector3 position)
        {
            var rt = RectTransformToScreenSpace(dropSlotContainer, Vector2.one);
            if (position.x > dropSlotContainer.position.x &&
                position.x < dropSlotContainer.position.x + rt.width &&
                position.y > dropSlotContainer.position.y &&
                position.y < dropSlotContainer.position.y + rt.height)
            {
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Callers use only the width and height, which are the rect's size times scale times
        /// lossyScale.
        /// </summary>
        private Rect RectTransformToScreenSpace(RectTransform transform, Vector2 scale)
        {
            var size = Vector2.Scale(transform.rect.size * scale, transform.lossyScale);

            return new Rect((Vector2)transform.position - (size * 0.5f), size);
        }
        
        /// <summary>
        /// Each category tab's badge shows the number of pings in its container and is hidden at
        /// zero. The global badge shows the total of all tabs. SurvivorEquipmentInstance is read
        /// again here so this works before any OnRefresh.
        /// </summary>
        public void SetupPings()
        {
            SurvivorEquipmentInstance = SurvivorEquipment.Instance;
            int totalPins = 0;
            
            categories.ForEach(x =>
            {
                var item = SurvivorEquipmentInstance.GetCategoryFor(x.category);
                var ping = x.categoryButton.GetComponentInChildren<NotificationPing>(true);

                ping.gameObject.SetActive(item.InterfacePings.Count > 0);
                ping.SetNumber(item.InterfacePings.Count);

                totalPins += item.InterfacePings.Count;
            });
            
            notificationPingGlobal.gameObject.SetActive(totalPins > 0);
            notificationPingGlobal.SetNumber(totalPins);
        }
        
        [System.Serializable]
        public enum DragTargetType
        {
            Discard = 0,
            Drop = 1,
            Output = 2,
            InventorySlot = 3,
        }
    }
}
