/*
 * Manages a group's child buttons as exclusive tabs. The selected tab is made non-interactable,
 * all others interactable, and its index is kept in CurrentTab. Start collects the child buttons,
 * hooks each click to OnTabClick and selects the starting tab. Update shows the controller hints
 * only when the latest controller is a joystick, and moves to the previous or next tab on the
 * ui_tab actions.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class UITabGroup : MonoBehaviour {
    [SerializeField]
    private Button startingTab;

    [SerializeField]
    private List<GameObject> controllerHints;
    public Button StartingTab => startingTab;
    public List<Button> ChildButtons { get; private set; }
    public int CurrentTab { get; set; }

    // Start is called before the first frame update
    private void Start() {
        OnTabsInit();
    }

    // Update is called once per frame
    private void Update() {
        controllerHints.ForEach(x => x.SetActive(Control.GetLatestController()?.type == ControllerType.Joystick));

        if (Control.ListenActionEnd("ui_tab_prev")) {
            PrevTab();
        }

        if (Control.ListenActionEnd("ui_tab_next")) {
            NextTab();
        }
    }

    public void OnTabClick(Button sender) {
        // Buttons not collected as children at init, including a null StartingTab, are ignored.
        if (!ChildButtons.Contains(sender)) {
            return;
        }

        var uiButton = sender.GetComponent<Doozy.Engine.UI.UIButton>();

        ChildButtons.ForEach(x => x.interactable = true);

        if (uiButton) {
            // If the tab also carries a Doozy UIButton, that button's click is executed as well.
            uiButton.ExecuteClick(false);
        }
        
        sender.interactable = false;
        CurrentTab = ChildButtons.IndexOf(sender);
    }

    public void OnTabsInit() {
        if (ChildButtons == null) {
            // The list is collected only once; later calls reuse it, so buttons added afterwards
            // are not treated as tabs.
            ChildButtons = new List<Button>(GetComponentsInChildren<Button>());
        }

        ChildButtons.ForEach(x => x.onClick.AddListener(() => { OnTabClick(x); }));

        OnTabClick(StartingTab);
    }

    public void NextTab() {
        // Clamping stops at the last tab: with 3 tabs and index 2 selected, 3 clamps to 2 and
        // nothing happens.
        int index = Mathf.Clamp(CurrentTab + 1, 0, ChildButtons.Count - 1);

        if (index != CurrentTab) {
            OnTabClick(ChildButtons[index]);
        }
    }

    public void PrevTab() {
        // From index 0, -1 clamps to 0, so the first tab stays selected.
        int index = Mathf.Clamp(CurrentTab - 1, 0, ChildButtons.Count - 1);

        if (index != CurrentTab) {
            OnTabClick(ChildButtons[index]);
        }
    }
}
