/*
 * The central input layer on a Rewired player named "Player". It offers static wrappers for
 * actions and axes, manages the virtual and system cursors, and turns menu buttons into Doozy UI
 * events. Each frame it checks which controller was last active and raises an event when the
 * player switches between gamepad and keyboard/mouse. Binding maps are saved to and loaded from
 * JSON files in a folder under Documents. Menu input is blocked through counters, so several
 * callers can block the same menu at once.
 */
using System.IO;
using Doozy.Engine;
using Rewired;
using Rewired.Components;
using Rewired.Utils.Classes.Data;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

public class Control : MonoBehaviour
{
    /// <summary>
    /// Finds a Control in the scene when none has enabled yet. All static helpers go through this
    /// instance and its Rewired player.
    /// </summary>
    public static Control Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<Control>();
            }

            return instance;
        }
    }

    private static Control instance;

    public Player PInstance { get; set; }
    [Header("Components")]
    public GameObject rebindOverlay;
    public TMPro.TextMeshProUGUI rebindLabel;
    public GameObject virtualCursorObject;

    [Header("Events")]
    public UnityEvent OnStartUsingKeyboardMouseEvent;
    public UnityEvent OnStartUsingControllerEvent;

    private int PauseMenuQueue { get; set; }
    public bool PauseMenuOff { get; private set; }
    
    private int CharacterMenuQueue { get; set; }
    public bool CharacterMenuOff { get; private set; }
    
    private string SaveDataPath { get; set; }

    private bool LastControllerWasJoystick { get; set; }

    private void OnEnable()
    {
        // OnEnable runs before Start, so PInstance is set before LoadConfig uses it.
        instance = this;
        PInstance = ReInput.players.GetPlayer("Player");
    }

    private void Update()
    {
        Controller latestController = GetLatestController();

        if (latestController != null)
        {
            // The events fire only when the controller type changes, not on every frame the same
            // type is used.
            if (!LastControllerWasJoystick && latestController.type == ControllerType.Joystick)
            {
                OnStartUsingControllerEvent.Invoke();
            }
            else if (LastControllerWasJoystick && latestController.type != ControllerType.Joystick)
            {
                OnStartUsingKeyboardMouseEvent.Invoke();
            }

            LastControllerWasJoystick = latestController.type == ControllerType.Joystick;
        }

        // While a virtual cursor object is assigned, the system cursor is hidden every frame.
        if (virtualCursorObject != null)
        {
            Cursor.visible = false;
        }

        // Menu shortcuts fire on button release and are ignored while any caller holds the
        // character menu off. Escape fires on press and is gated by the pause counter instead.
        if (ListenActionEnd("ui_menu") && !CharacterMenuOff)
        {
            GameEventMessage.SendEvent("UIGlobals_OnTab");
        }
        
        if (ListenActionEnd("ui_map") && !CharacterMenuOff)
        {
            GameEventMessage.SendEvent("UIGlobals_OnMap");
        }
        
        if (ListenActionEnd("ui_inventory") && !CharacterMenuOff)
        {
            GameEventMessage.SendEvent("UIGlobals_OnInventory");
        }
        
        if (ListenActionEnd("ui_journal") && !CharacterMenuOff)
        {
            GameEventMessage.SendEvent("UIGlobals_OnJournal");
        }
        
        if (ListenActionStart("ui_escape") && !PauseMenuOff)
        {
            GameEventMessage.SendEvent("UIGlobals_OnEscape");
        }
    }

    private void Start()
    {
        // The save folder is Documents plus the product name, and CreateDirectory does nothing
        // when the folder already exists.
        SaveDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + Application.productName;
        Directory.CreateDirectory(SaveDataPath);

        LoadConfig();
    }

    #region API

    public static Controller GetLatestController()
    {
        return Instance.PInstance.controllers.GetLastActiveController();
    }
    
    /// <summary>
    /// Shows the virtual cursor and frees the system cursor but keeps it invisible, so only the
    /// virtual cursor is drawn.
    /// </summary>
    public static void ShowCursor()
    {
        Instance.virtualCursorObject.SetActive(true);
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = false;
    }

    public static void HideCursor()
    {
        Instance.virtualCursorObject.SetActive(false);
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    public static void LockCursor()
    {
        // Confines the virtual cursor's movement area to an epsilon-sized rect at 0.5, 0.5, which
        // pins it in place.
        Instance.virtualCursorObject.GetComponent<PlayerMouse>().movementArea = new ScreenRect(0.5f, 0.5f, float.Epsilon, float.Epsilon);
        Cursor.lockState = CursorLockMode.Locked;
    }
    
    public static void UnlockCursor()
    {
        Instance.virtualCursorObject.GetComponent<PlayerMouse>().movementArea = new ScreenRect(0, 0, 1, 1);
        // Restores the full 0–1 area. The system cursor stays locked unless the virtual cursor is
        // active.
        Cursor.lockState = Instance.virtualCursorObject.activeSelf ? CursorLockMode.None : CursorLockMode.Locked;
    }
    
    #region Listen

    public static float ListenAxis(string id)
    {
        return Instance.PInstance.GetAxis(id);
    }

    public static bool ListenAction(string id)
    {
        return Instance.PInstance.GetButton(id);
    }

    /// <summary>
    /// True only on the frame the button goes down. ListenActionEnd is true only on the frame it is
    /// released.
    /// </summary>
    public static bool ListenActionStart(string id)
    {
        return Instance.PInstance.GetButtonDown(id);   
    }

    public static bool ListenActionEnd(string id)
    {
        return Instance.PInstance.GetButtonUp(id);
    }

    /// <summary>
    /// Returns a short display label for an action's first binding, or an empty string when the
    /// action has no binding.
    /// </summary>
    public static string GetControlName(string id)
    {
        Controller latestController = GetLatestController();
        bool isController = latestController != null && latestController.type == ControllerType.Joystick;
        
        // The keyboard binding is preferred, then the mouse binding. A joystick binding replaces
        // it only while a joystick was the last active controller.
        ActionElementMap mapKeyboard = Instance.PInstance.controllers.maps.GetFirstElementMapWithAction(ControllerType.Keyboard, id, true);
        if (mapKeyboard == null)
        {
            mapKeyboard = Instance.PInstance.controllers.maps.GetFirstElementMapWithAction(ControllerType.Mouse, id, true);
        }
        ActionElementMap mapJoystick = Instance.PInstance.controllers.maps.GetFirstElementMapWithAction(ControllerType.Joystick, id, true);
        if (mapJoystick != null && isController)
        {
            mapKeyboard = mapJoystick;
        }

        string name = mapKeyboard != null ? mapKeyboard.elementIdentifierName : string.Empty;

        // Comparisons go through ToLower, so "Left Mouse Button" also becomes "LMB". Mouse names
        // are shortened whatever the device.
        if (name.ToLower() == "left mouse button")
        {
            name = "LMB";
        }
        if (name.ToLower() == "right mouse button")
        {
            name = "RMB";
        }

        if (isController)
        {
            // Face-button letters are wrapped in TextMeshPro rich-text color tags, and the other
            // joystick names are abbreviated, so "Right Trigger" becomes "RT".
            if (name.ToLower() == "a")
            {
                name = "<color=#1de024>A</color>";
            }
            if (name.ToLower() == "b")
            {
                name = "<color=#e01d1d>B</color>";
            }
            if (name.ToLower() == "x")
            {
                name = "<color=#1da2e0>X</color>";
            }
            if (name.ToLower() == "y")
            {
                name = "<color=#e0b61d>Y</color>";
            }
            
            if (name.ToLower() == "left trigger")
            {
                name = "LT";
            }
            if (name.ToLower() == "right trigger")
            {
                name = "RT";
            }
            if (name.ToLower() == "left shoulder")
            {
                name = "LB";
            }
            if (name.ToLower() == "right shoulder")
            {
                name = "RB";
            }

            if (name.ToLower() == "d-pad up")
            {
                name = "D-UP";
            }
            if (name.ToLower() == "d-pad down")
            {
                name = "D-DOWN";
            }
            if (name.ToLower() == "d-pad left")
            {
                name = "D-LEFT";
            }
            if (name.ToLower() == "d-pad right")
            {
                name = "D-RIGHT";
            }

            if (name.ToLower() == "left stick button")
            {
                name = "LS";
            }
            if (name.ToLower() == "right stick button")
            {
                name = "RS";
            }
        }

        return name;
    }
    #endregion

    #endregion

    #region Data

    #region Config

    /// <summary>
    /// Writes each of the player's controller maps to its own JSON file. A failure is logged and
    /// the remaining maps are still written.
    /// </summary>
    [ButtonAttribute]
    public void SaveConfig()
    {
        PlayerSaveData saveData = PInstance.GetSaveData(true);
        foreach (ControllerMapSaveData controllerMapSaveData in saveData.AllControllerMapSaveData)
        {
            try
            {
                // An id equal to 9999999 gets no prefix. Player 0, controller 0 and a keyboard
                // give bindings_0_0_keyboard.json.
                string playerId = PInstance.id == 9999999 ? string.Empty : PInstance.id.ToString() + "_";
                string path = playerId + controllerMapSaveData.controller.id + "_" + controllerMapSaveData.controllerType.ToString().ToLower();
                File.WriteAllText(SaveDataPath + Path.DirectorySeparatorChar + "bindings_" + path + ".json", controllerMapSaveData.map.ToJsonString());
            }
            catch (System.Exception exception)
            {
                Debug.LogException(exception);
            }
        }
    }

    /// <summary>
    /// Loads bindings from the same file names SaveConfig uses and skips maps that have no file. It
    /// returns true if at least one map was loaded.
    /// </summary>
    [ButtonAttribute]
    public bool LoadConfig()
    {
        bool hasConfig = false;

        PlayerSaveData saveData = PInstance.GetSaveData(true);
        foreach (ControllerMapSaveData controllerMapSaveData in saveData.AllControllerMapSaveData)
        {
            try
            {
                string playerId = PInstance.id == 9999999 ? string.Empty : PInstance.id.ToString() + "_";
                string path = playerId + controllerMapSaveData.controller.id + "_" + controllerMapSaveData.controllerType.ToString().ToLower();
                string file = SaveDataPath + Path.DirectorySeparatorChar + "bindings_" + path + ".json";
                if (!File.Exists(file))
                {
                    continue;
                }
                string saveString = File.ReadAllText(file);
                PInstance.controllers.maps.AddMapFromJson(controllerMapSaveData.controllerType, controllerMapSaveData.controller.id, saveString);
                hasConfig = true;
            }
            catch (System.Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        // The UI category maps for keyboard and mouse are enabled afterwards whether or not
        // anything was loaded.
        PInstance.controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, "UI");
        PInstance.controllers.maps.SetMapsEnabled(true, ControllerType.Mouse, "UI");

        return hasConfig;
    }

    /// <summary>
    /// Resets the keyboard and mouse maps to their defaults, then re-enables their UI category maps
    /// as LoadConfig does.
    /// </summary>
    public void DefaultConfig()
    {
        PInstance.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
        PInstance.controllers.maps.LoadDefaultMaps(ControllerType.Mouse);

        PInstance.controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, "UI");
        PInstance.controllers.maps.SetMapsEnabled(true, ControllerType.Mouse, "UI");
    }
    #endregion

    #endregion

    #region Menus

    /// <summary>
    /// Each TurnOff raises a counter and each TurnOn lowers it, clamped at zero. The menu stays off
    /// while the count is above zero, so two TurnOff calls need two TurnOn calls.
    /// </summary>
    public void PauseMenuTurnOff()
    {
        PauseMenuQueue += 1;
        PauseMenuOff = PauseMenuQueue > 0;
    }

    public void PauseMenuTurnOn()
    {
        PauseMenuQueue -= 1;
        if (PauseMenuQueue < 0)
        {
            PauseMenuQueue = 0;
        }
        PauseMenuOff = PauseMenuQueue > 0;
    }

    /// <summary>
    /// Uses the same counter scheme as the pause menu and gates the tab, map, inventory and journal
    /// shortcuts.
    /// </summary>
    public void CharacterMenuTurnOff()
    {
        CharacterMenuQueue += 1;
        CharacterMenuOff = CharacterMenuQueue > 0;
    }

    public void CharacterMenuTurnOn()
    {
        CharacterMenuQueue -= 1;
        if (CharacterMenuQueue < 0)
        {
            CharacterMenuQueue = 0;
        }
        CharacterMenuOff = CharacterMenuQueue > 0;
    }
    #endregion

    #region Rebinding

    /// <summary>
    /// Shows the rebinding overlay with the given prompt, and HideRebindOverlay hides it again.
    /// </summary>
    public void SetupRebindOverlay(string text)
    {
        rebindOverlay.SetActive(true);
        rebindLabel.text = text;
    }
    
    public void HideRebindOverlay()
    {
        rebindOverlay.SetActive(false);
    }
    #endregion
}
