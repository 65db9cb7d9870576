/*
 * While the affliction HUD action is held, shows one pooled row per enabled affliction of the
 * survivor that is not marked UI-hidden, with its icon, localized name and a progress bar.
 * Releasing the action hides the panel and shows hideView. Start builds a fixed pool of 17 rows
 * from the template. While the panel is visible, Refresh clears the rows every 3 seconds and calls
 * ShowPanel again with isRefreshing set, so ShowPanel skips its early return and rebuilds the rows
 * from current data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Doozy.Engine.Extensions;
using Doozy.Engine.UI;

using TMPro;

using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;

public class UIHUDAffliction : MonoBehaviour
{
    public GameObject afflictionTemplate;
    [Space]
    public UIView hideView;

    public Color barTintDefault = Color.white;
    /// <summary>
    /// Bar colour for risk-type afflictions; barTintDefault is used for every other kind.
    /// </summary>
    public Color banTintRisk = Color.white;

    List<UIHUDAfflictionInstance> AfflictionPool { get; set; }

    private UIView CurrentView { get; set; }

    List<AfflictionRuntime> Afflictions { get; set; }

    /// <summary>
    /// True only during the ShowPanel call made by Refresh; it lets ShowPanel rebuild an already
    /// visible panel and keeps it from starting a second Refresh.
    /// </summary>
    private bool isRefreshing;

    private void Start()
    {
        CurrentView = GetComponent<UIView>();
        
        AfflictionPool = new List<UIHUDAfflictionInstance>();

        // Removes any children already under this transform so the pool rows are its only content.
        TransformUtil.DestroyAllChildren(this.transform);

        // The pool size is fixed, and ShowPanel drops any afflictions that find no free row.
        for(int i = 0; i < 17; i++)
        {
            GameObject child_go = Instantiate(afflictionTemplate);
            RectTransform RT = child_go.GetComponent<RectTransform>();
            UIHUDAfflictionInstance child = child_go.GetComponent<UIHUDAfflictionInstance>();
            RT.SetParent(this.transform);
            RT.localScale = new Vector3(1, 1, 1);
            // An inactive row counts as free in GetAvailableInstance.
            child_go.SetActive(false);

            
            var valueView = child.treatmentBar.ValueTarget.GetComponentInChildren<UIView>(true);
            // Every row in this panel gets the same view name, built from this component's
            // instance id.
            valueView.ViewName = "blinker_" + this.GetInstanceID();
            AfflictionPool.Add(child);
        }
    }

    private UIHUDAfflictionInstance GetAvailableInstance()
    {
        // Returns the first inactive row, or null when every row is in use.
        var availableInstance = AfflictionPool.Find(x => !x.gameObject.activeSelf);
        return availableInstance;
    }
    
    private void ShowPanel()
    {
        // Outside a refresh, a call made while the panel is visible or showing returns at once, so
        // holding the key does not rebuild the rows every frame.
        if (!isRefreshing && (CurrentView.Visibility == VisibilityState.Visible ||
            CurrentView.Visibility == VisibilityState.Showing))
        {
            return;
        }

        CurrentView.Show(muteSound: false);

        SurvivorHealth healthComp = SurvivorCore.InstanceHealthModule;
        // Rows are filled in the order of this list.
        Afflictions = healthComp.EnabledAfflictions();

        bool somethingVisible = false;

        foreach (AfflictionRuntime afflictionRT in Afflictions)
        {
            if (!afflictionRT.Data.UiHidden)
            {
                var afflictionInstance = GetAvailableInstance();

                if (afflictionInstance == null)
                {
                    //Not enough space in the pool, ignore

                    break;
                }

                afflictionInstance.gameObject.SetActive(value: true);
                afflictionInstance.icon.sprite = afflictionRT.Data.Icon;
                afflictionInstance.text.text = MelleLio.Engine.Localization.LocalizationManager.GetString(afflictionRT.Data.UiNameStringLocaleId);
                somethingVisible = true;

                var valueView = afflictionInstance.treatmentBar.ValueTarget.GetComponentInChildren<UIView>(true);
                // Risk afflictions show RiskProgress and make the bar's child view loop its
                // animation above 0.75; for example, 0.8 loops and 0.75 does not.
                if(afflictionRT.Data.Kind == Affliction.afflictionType.risk)
                {
                    afflictionInstance.treatmentBar.Value = Mathf.Clamp01(afflictionRT.RiskProgress);
                    afflictionInstance.treatmentBar.ValueTarget.color = banTintRisk;
                    if(afflictionRT.RiskProgress > 0.75f)
                    {
                        valueView.Show();
                        valueView.StartLoopAnimation();
                    }
                    else
                    {
                        valueView.Hide();
                    }
                }
                else
                {
                    // Every other kind shows TreatmentProgress with the default tint and no
                    // looping view.
                    afflictionInstance.treatmentBar.Value = Mathf.Clamp01(afflictionRT.TreatmentProgress);
                    afflictionInstance.treatmentBar.ValueTarget.color = barTintDefault;
                    valueView.Hide();
                }
            }
        }
        
        // hideView is hidden only when at least one row was filled; with no visible afflictions it
        // is left as it was.
        if (somethingVisible)
        {
            hideView.Hide(true);
        }

        if (!isRefreshing)
        {
            StartCoroutine(Refresh());
        }
    }

    private void HidePanel()
    {
        // Update calls this every frame the key is not held, so the visibility check keeps it from
        // hiding the panel again.
        if (!CurrentView.IsVisible)
        {
            return;
        }

        CurrentView.Hide(muteSound: false);
        // Deactivating every row returns the whole pool to the free state.
        hideView.Show();
        AfflictionPool.ForEach(delegate(UIHUDAfflictionInstance x)
        {
            x.gameObject.SetActive(value: false);
        });

        StopCoroutine(Refresh());
    }

    private IEnumerator Refresh()
    {
        // The loop ends once the panel is hidden; the inner check covers a panel that was hidden
        // during the 3 second wait.
        while(CurrentView.IsVisible)
        {
            yield return new WaitForSeconds(3f);
            // refresh
            if (CurrentView.IsVisible)
            {
                // Freeing the rows first makes GetAvailableInstance hand them out again from the
                // start of the pool.
                AfflictionPool.ForEach(x => x.gameObject.SetActive(false));
                isRefreshing = true;
                ShowPanel();
                isRefreshing = false;
            }
        }
    }
    private void Update()
    {
        // Any frame without the held action hides the panel.
        if (Control.ListenAction("ui_affhud"))
        {
            ShowPanel();
            return;
        }

        HidePanel();
    }
}
