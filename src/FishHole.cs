/*
 * Runs ice fishing at one hole. It freezes over with game minutes, is unusable until BreakIce
 * thaws it, and saves its frozen level. During an interaction the backpack shows a tool slot and,
 * once a tool is in, a lure slot. Dropping a lure in starts the cast through FishingWaitStart.
 * Each game minute may hook a fish from the FishManager volume under the hole, and Update then
 * plays line tension against line distance each frame until OnTakingBack lands the fish or loses
 * the line. FishingWaitEnd closes every cast and reopens the slots.
 */
using UnityEngine;
using MPUIKIT;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Saves;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Skills;
using EmeraldAI;
using UnityEngine.UI;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using System.Collections;
using MelleLio.UI.Character;
using MelleLio.Engine.Localization;
using UnityEngine.Events;

public class FishHole : InteractionLogic, IEnvironmentTimeListener, ISaveable, IInventorySlotIOHandler
{
    #region Variables
    [SerializeField] private int holeFreezingTime = 10;
    public int HoleFreezingTime { get { return holeFreezingTime; } }

    /// <summary>
    /// Freeze level from 0 (open) to 1 (frozen); IsAllowed needs it below 1, and it starts fully
    /// frozen until BreakIce or a load sets it.
    /// </summary>
    public float IsFrozen { get; set; } = 1;

    [SerializeField, Required] private MeshRenderer holeFreezingGraphics;
    [SerializeField] private string frozenLocaleId = "entity_req_icehole";
    public MeshRenderer HoleFreezingGraphics { get { return holeFreezingGraphics; } }

    [SerializeField] private GameObject linePart1;
    [SerializeField] private GameObject linePart2;

    [SerializeField] private ParticleSystem holeBreakingVFX;
    [SerializeField] private ParticleSystem holeFishVFX;

    [SerializeField, Required] private EquipmentItemBundle holeAllowedLures;
    [SerializeField, Required] private EquipmentItemBundle holeAllowedTackles;
    public EquipmentItemBundle HoleAllowedLures { get { return holeAllowedLures; } }
    public EquipmentItemBundle HoleAllowedTackles { get { return holeAllowedTackles; } }

    [Title("Animation settings")]
    [SerializeField]
    private string animationFishingInit = "Main_Item_Fishing_Start_Tackle";
    [SerializeField] private string animationFishingTension;
    [SerializeField] private string animationFishingTaking;

    [SerializeField] private string animationFishInspectStart;
    [SerializeField] private string animationFishInspectOver;

    [SerializeField] private List<DialogueClip> frozenDialogueClips;
    
    [Title("Tackling settings")]
    [SerializeField, Range(0, 1)] private float tacklingFishChance = 0.4f;
    public float TacklingFishChance { get { return tacklingFishChance; } }

    [SerializeField] private float tacklingLineTensionPerUpdate;
    public float TacklingLineTensionPerUpdate { get { return tacklingLineTensionPerUpdate; } }

    [SerializeField] private float tacklingSpeed = 0.1f;
    public float TacklingSpeed { get { return tacklingSpeed; } }

    [Title("Input settings")]
    [SerializeField] private string buttonTackle;
    public string ButtonTackle { get { return buttonTackle; } }

     [SerializeField] private string buttonCancel;

    [Header("Slot Localization")]
    public string slotTackleLocaleId = "Tool";
    public string slotLureLocaleId = "Lure";

    [Header("Skill settings"), SerializeField]
    private Skill fishingSkill;
    public Skill FishingSkill { get { return fishingSkill; } set { fishingSkill = value; } }

    [SerializeField] private string skillEffectorChance;
    [SerializeField] private string skillEffectorStamina;

    public bool IsCasted { get; set; }
    public bool IsFishHooked { get; set; }
    /// <summary>
    /// Runs from 0 to 1; reaching 1 loses the line and the fish.
    /// </summary>
    public float LineTension { get; set; }
    /// <summary>
    /// Runs from 0 (reeled in) to 1 (fully out); a cast starts at 0.6, and reaching 0 ends the
    /// cast.
    /// </summary>
    public float LineDistance { get; set; }
    /// <summary>
    /// Counts the minutes since the cast; hook rolls happen only when it is even.
    /// </summary>
    public int CastedTime { get; set; } = 0;
    /// <summary>
    /// Time.time of the last frozen-hole remark, so remarks come at most once every 60 seconds.
    /// </summary>
    private float TimeSinceLastDialogue { get; set; }

    public FishManager FishManagerInstance { get; set; }
    public FishManagerVolume FishManagerCurrentFishGroup { get; set; }

    public EquipmentItemRuntime LureInstance { get; set; }
    public EquipmentItemRuntime ToolTackleInstance { get; set; }
    #endregion

    protected void OnEnable()
    {
        EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
    }

    /// <summary>
    /// Does nothing without an interacting survivor, so the line objects keep their last active
    /// state between interactions.
    /// </summary>
    private void Update()
    {
        if(SurvivorCoreInstance == null)
        {
            return;
        }

        linePart1.gameObject.SetActive(IsCasted);
        linePart2.gameObject.SetActive(IsCasted);

        if (IsCasted)
        {
            bool tackleInput = Control.ListenAction(buttonTackle);

            // StartCoroutine runs FishingWaitEnd up to its first yield right away, so IsCasted is
            // already false when this returns. The lure goes back to the inventory only if no fish
            // has taken it.
            if(Control.ListenAction(buttonCancel))
            {
                StartCoroutine(FishingWaitEnd(0.01f, null));

                if(LureInstance != null)
                {
                    if(!IsFishHooked)
                    {
                        SurvivorEquipmentInstance.AddItem(LureInstance);
                    }

                    LureInstance = null;
                }

                return;
            }

            float lineTensionUpdate = TacklingLineTensionPerUpdate;

            int add = 0;

            lineTensionUpdate += add;

            // Holding tackle while hooked adds tension and reels in through OnTakingBack.
            // Releasing lets the fish pull the line out at TacklingSpeed. Tension rises only once
            // the line is fully out; otherwise it eases off at 1.5 times the rise rate. For
            // example, with speed 0.1 the 0.6 start line reaches 0 after 6 seconds of steady
            // reeling, or 1 after 4 seconds of release. Holding tackle with nothing hooked changes
            // neither value.
            if (tackleInput)
            {
                if(IsFishHooked)
                {
                    LineTension += lineTensionUpdate * Time.deltaTime;
                    OnTakingBack();
                }
            }
            else if(!tackleInput && IsFishHooked)
            {
                LineDistance = Mathf.Clamp01(LineDistance + (TacklingSpeed * Time.deltaTime));

                if (LineDistance >= 1)
                {
                    LineTension += lineTensionUpdate * Time.deltaTime;
                }
                else
                {
                    LineTension = Mathf.Clamp01(LineTension - (lineTensionUpdate * Time.deltaTime * 1.5f));
                }
            }
            else
            {
                LineTension = Mathf.Clamp01(LineTension - (lineTensionUpdate * Time.deltaTime * 1.5f));
            }
            
            // A full-tension line always goes through OnTakingBack, which zeroes the distance and
            // ends the cast.
            if (LineTension >= 1 && IsCasted)
            {
                OnTakingBack();
            }

            UIHUDFishing.Update(LineDistance, LineTension, IsFishHooked);
            SurvivorAnimatorInstance.SetFloatProperty(animationFishingTension, LineTension);
            SurvivorAnimatorInstance.SetFloatProperty(animationFishingTaking, tackleInput ? 1f : 0f);

            // Each line segment is aimed at its far point, and its z scale is set to the gap
            // between the points so its length follows the hands. The second segment runs from the
            // hole's camera target to the first segment's start.
            linePart1.transform.position = SurvivorCoreInstance.GetRightHand().position;
            linePart1.transform.LookAt(SurvivorCoreInstance.GetLeftHand().position);
            linePart1.transform.localScale = new Vector3(linePart1.transform.localScale.x, linePart1.transform.localScale.y, Vector3.Distance(SurvivorCoreInstance.GetLeftHand().position, SurvivorCoreInstance.GetRightHand().position));

            linePart2.transform.position = InteractionCameraTarget.position;
            linePart2.transform.LookAt(linePart1.transform.position);
            linePart2.transform.localScale = new Vector3(linePart2.transform.localScale.x, linePart2.transform.localScale.y, Vector3.Distance(InteractionCameraTarget.position, linePart1.transform.position));
        }
    }

    private void OnDisable()
    {
        if(EnvironmentCore.Instance)
        {
            EnvironmentCore.Instance.DeregisterTimeListener(this);
        }
    }

    /// <summary>
    /// Builds slots only while not casting: the "tool" slot always, and the "lure" slot only once a
    /// tool is in. The lure slot is placed 0.1 viewport height above the hole's target point. The
    /// backpack opens on Craft when only the tool slot shows, and on Food otherwise, including
    /// while casting with no slots.
    /// </summary>
    private void RefreshSlots(bool show)
    {
        List<MelleLio.UI.Character.UIInventory.InventoryOutputDescriptor> descriptorsList = new List<MelleLio.UI.Character.UIInventory.InventoryOutputDescriptor>() ;
        EquipmentItem.BackpackCategory backpackCategory = EquipmentItem.BackpackCategory.Food;

        if(!IsCasted)
        {
            UIInventory.InventoryOutputDescriptor lureOutputDescriptor = new MelleLio.UI.Character.UIInventory.InventoryOutputDescriptor();
            lureOutputDescriptor.currentInstance.Add(ToolTackleInstance);
            lureOutputDescriptor.handler = this;
            lureOutputDescriptor.identifier = "tool";
            lureOutputDescriptor.label = LocalizationManager.GetString(slotTackleLocaleId);
            lureOutputDescriptor.worldPos = InteractionCameraTarget.position;
            descriptorsList.Add(lureOutputDescriptor);
            
            backpackCategory = EquipmentItem.BackpackCategory.Craft;

            if(ToolTackleInstance != null)
            {
                UIInventory.InventoryOutputDescriptor toolOutputDescriptor = new MelleLio.UI.Character.UIInventory.InventoryOutputDescriptor();
                toolOutputDescriptor.currentInstance.Add(LureInstance);
                toolOutputDescriptor.handler = this;
                toolOutputDescriptor.identifier = "lure";
                toolOutputDescriptor.label = LocalizationManager.GetString(slotLureLocaleId);
                descriptorsList.Add(toolOutputDescriptor);

                Vector3 cameraTargetPos = SurvivorCoreInstance.CameraInstance.WorldToViewportPoint(InteractionCameraTarget.position);
                cameraTargetPos = new Vector3(cameraTargetPos.x, cameraTargetPos.y + 0.1f, cameraTargetPos.z);
                toolOutputDescriptor.worldPos = SurvivorCoreInstance.CameraInstance.ViewportToWorldPoint(cameraTargetPos);
                
                backpackCategory = EquipmentItem.BackpackCategory.Food;
            }
        }

        SurvivorEquipmentInstance.ShowBackpackInterface(backpackCategory, descriptorsList, show, () =>
        {
            InteractionEntity.InteractOver();
        });
    }

    public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
    {
        base.Initialize(survivorCoreInstance);

        RefreshSlots(true);

        FishManagerInstance = FishManager.Instance;
    }

    public override void Deinitialize()
    {
        base.Deinitialize();

        // Gives back whatever sits in the slots when the interaction ends; a lure taken by a
        // hooked fish is not returned.
        if(ToolTackleInstance != null)
        {
            SurvivorEquipmentInstance.AddItem(ToolTackleInstance);
            ToolTackleInstance = null;
        }

        if(LureInstance != null)
        {
            if(!IsFishHooked)
            {
                SurvivorEquipmentInstance.AddItem(LureInstance);
            }

            LureInstance = null;
        }
    }

    public override bool IsAllowed(SurvivorCore survivorCoreInstance)
    {
        // Refusal covers both a failed base check and a hole that is even partly frozen. Either
        // one can trigger a remark, which picks from frozenDialogueClips, so that list needs at
        // least one clip.
        bool allowed = base.IsAllowed(survivorCoreInstance) && IsFrozen < 1;

        if (!allowed) 
        {
            if(Time.time - TimeSinceLastDialogue > 60)
            {
                TimeSinceLastDialogue = Time.time;

                DialogueClip randClip = frozenDialogueClips[Random.Range(0, frozenDialogueClips.Count)];
                survivorCoreInstance.SurvivorAudioInstance.DialoguePlay(randClip, false);
            }
        }

        return allowed;
    }

    public override string GetUnallowedMessage(SurvivorCore survivorCoreInstance)
    {
        // Reports the base reason first, so the ice message shows only when the base check passes
        // and the refusal came from the freeze level.
        if(!base.IsAllowed(survivorCoreInstance))
        {
            return base.GetUnallowedMessage(survivorCoreInstance);
        }
        else
        {
            return LocalizationManager.GetString(frozenLocaleId);
        }
    }

    void IInventorySlotIOHandler.OnSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
    {
        // A new tool swaps out any tool already in the slot, returning the old one to the
        // inventory. The new item leaves the inventory while it sits in the slot.
        if(slotIdentifier == "tool")
        {
            if(ToolTackleInstance != null)
            {
                SurvivorEquipmentInstance.AddItem(ToolTackleInstance);
            }

            ToolTackleInstance = itemInstance;
            SurvivorEquipmentInstance.RemoveItem(itemInstance);
            
            RefreshSlots(false);
        }
        else if(slotIdentifier == "lure")
        {
            // A lure cannot be swapped while waiting: putting one in casts at once, and
            // RefreshSlots then shows no slots because of IsCasted.
            LureInstance = itemInstance;
            SurvivorEquipmentInstance.RemoveItem(itemInstance);
            
            RefreshSlots(false);

            StartCoroutine(FishingWaitStart());
        }
    }

    bool IInventorySlotIOHandler.AllowSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
    {
        if(slotIdentifier == "lure")
        {
            // Only items whose reference is listed in the hole's bundle for that slot are
            // accepted; any other identifier is refused.
            return HoleAllowedLures.Items.Contains(itemInstance.Reference);
        }
        else if(slotIdentifier == "tool")
        {
            return HoleAllowedTackles.Items.Contains(itemInstance.Reference);
        }

        return false;
    }

    /// <summary>
    /// Output puts the item back in the inventory, while OnSlotDestroy below only clears the slot.
    /// </summary>
    void IInventorySlotIOHandler.OnSlotOutput(string slotIdentifier)
    {
        if(slotIdentifier == "tool")
        {
            SurvivorEquipmentInstance.AddItem(ToolTackleInstance);
            ToolTackleInstance = null;
        }
        else if(slotIdentifier == "lure")
        {
            SurvivorEquipmentInstance.AddItem(LureInstance);
            LureInstance = null;
        }

        RefreshSlots(false);
    }

    void IInventorySlotIOHandler.OnSlotDestroy(string slotIdentifier)
    {
        if(slotIdentifier == "tool")
        {
            ToolTackleInstance = null;
        }
        else if(slotIdentifier == "lure")
        {
            LureInstance = null;
        }

        RefreshSlots(false);
    }

    /// <summary>
    /// Setting the level to 0 opens the hole; refreezing to 1 then takes holeFreezingTime game
    /// minutes.
    /// </summary>
    public void BreakIce()
    {
        IsFrozen = 0;
        HoleFreezingGraphics.enabled = false;
        holeBreakingVFX.Play();
    }

    /// <summary>
    /// Needs ToolTackleInstance set, which the lure slot's placement in RefreshSlots ensures. The
    /// backpack is hidden one frame after the fishing animation starts, and the fishing HUD appears
    /// 0.2 seconds after the cast state is reset.
    /// </summary>
    private IEnumerator FishingWaitStart()
    {        
        SurvivorEquipmentInstance.HandheldOverrideStart("fishhole");
        SurvivorEquipmentInstance.ToggleOverrideGraphics(ToolTackleInstance.ReferenceId);
        
        SurvivorAnimatorInstance.SetBoolProperty(animationFishingInit, true);
        UIInventory.instance.SetInteractableListener(null);
        yield return new WaitForEndOfFrame();

        SurvivorEquipmentInstance.HideBackpackInterface();
        Control.HideCursor();

        LineTension = 0;
        LineDistance = 0.6f;
        CastedTime = 0;
        IsCasted = true;
        IsFishHooked = false;
                
        yield return new WaitForSeconds(0.2f);
        UIHUDFishing.Show();
    }

    /// <summary>
    /// Waits up to time seconds. Pressing tackle ends the wait early and keeps the fish, while
    /// pressing cancel ends it and discards the fish. A null fish just hides the HUD after the
    /// short wait. Either way, the handheld override is cleared and the slots reopen.
    /// </summary>
    private IEnumerator FishingWaitEnd(float time, EquipmentItemRuntime fishInstance)
    {
        float timeWait = 0;
        bool cancelTake = false;

        SurvivorAnimatorInstance.SetFloatProperty(animationFishingTension, 0);
        SurvivorAnimatorInstance.SetBoolProperty(animationFishingInit, false);
        holeFishVFX.Stop();

        IsCasted = false;

        if(fishInstance != null)
        {
            SurvivorAnimatorInstance.PlayAnimation(animationFishInspectStart);
            UIHUDFishing.Instance.UpdateLabels(true);            
        }
        else
        {
            UIHUDFishing.Hide();
        }

        while (timeWait < time)
        {
            yield return new WaitForEndOfFrame();
            timeWait += Time.deltaTime;

            if(Control.ListenActionStart(ButtonTackle))
            {
                break;
            }
            else if(Control.ListenActionStart(buttonCancel))
            {
                cancelTake = true;
                break;
            }
        }

        if(fishInstance != null)
        {
            if(!cancelTake)
            {
                SurvivorEquipmentInstance.AddItem(fishInstance, true);
            }

            SurvivorAnimatorInstance.SetTriggerProperty(animationFishInspectOver);
            UIHUDFishing.Hide();
        }

        SurvivorEquipmentInstance.ToggleOverrideGraphics("");
        SurvivorEquipmentInstance.HandheldOverrideReset();

        RefreshSlots(true);
    }

    /// <summary>
    /// Reels in one frame's worth. Stamina at or below 0.01 forces full tension, and full tension
    /// drops the distance to 0. At distance 0 the cast ends: the lure comes back only if nothing
    /// took it, and the tackle is set to decay.
    /// </summary>
    private void OnTakingBack()
    {
        LineDistance = Mathf.Clamp01(LineDistance - (TacklingSpeed * Time.deltaTime));
        SurvivorCore.InstanceHealthModule.StatAddValue("stamina", 0 * Time.deltaTime);

        if(SurvivorCore.InstanceHealthModule.StatGetValue("stamina") <= 0.01f)
        {
            LineTension = 1;
        }

        if(LineTension >= 1)
        {
            LineDistance = 0;
        }

        if(LineDistance == 0)
        {
            if(!IsFishHooked)
            {
                SurvivorEquipmentInstance.AddItem(LureInstance);
            }

            LureInstance = null;

            SurvivorEquipmentInstance.DecayAddActive(this.ToolTackleInstance);
            SurvivorEquipmentInstance.ToggleOverrideGraphics("");

            // A hooked fish landed below full tension is caught; a line lost at full tension takes
            // both lure and fish.
            if (IsFishHooked && LineTension < 1)
            {
                IsFishHooked = false;
                // Picks the first fish whose Chance range holds the roll. If none does, or that
                // fish is out of stock, it takes the first fish with stock left, which hooking
                // already required at least one of. A catch gives one fishing skill point and a
                // 10-second inspect window.
                float randomVal = Random.Range(0, 1f);
                Fish randomFish = FishManagerCurrentFishGroup.volumeFishGroups.Find(x => x.Chance.x <= randomVal && randomVal <= x.Chance.y);

                if (randomFish == null || randomFish.Count <= 0)
                {
                    randomFish = FishManagerCurrentFishGroup.volumeFishGroups.Find(x => x.Count > 0);
                }

                EquipmentItemRuntime fishInstance = new EquipmentItemRuntime(randomFish.Reference);
                randomFish.Count--;

                SurvivorEquipmentInstance.ToggleOverrideGraphics(fishInstance.ReferenceId);
                SurvivorSkillsInstance.AddPoints(FishingSkill, 1);
                StartCoroutine(FishingWaitEnd(10, fishInstance));
            }
            else
            {
                StartCoroutine(FishingWaitEnd(0.01f, null));
            }
        }
    }

    #region IEnvironmentTimeListener implementation
    public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
    {
        if(IsCasted && !IsFishHooked)
        {
            FishManagerVolume currentVolume = FishManagerInstance.Evaluate(transform.position);
            // The base chance is scaled by the survivor's fishing skill effector. It is zeroed on
            // odd minutes, so hooks are tried on minutes 0, 2, 4 and so on after the cast.
            float fishChance = TacklingFishChance * SurvivorSkillsInstance.GetValue(fishingSkill, skillEffectorChance);

            if(CastedTime % 2 != 0)
            {
                fishChance = 0;
            }

            // A hook also needs a volume under the hole that still has a fish in stock. That
            // volume is kept for OnTakingBack to draw the catch from.
            IsFishHooked = Random.Range(0, 1f) <= fishChance && currentVolume != null && currentVolume.volumeFishGroups.Find(x => x.Count > 0) != null;
            
            if(IsFishHooked)
            {
                FishManagerCurrentFishGroup = currentVolume;

                holeFishVFX.Play();
            }

            CastedTime++;
        }
        
        // The hole refreezes only while idle and not in use, by 1/holeFreezingTime per minute;
        // with 10, it goes from open to frozen in 10 minutes.
        if(!IsCasted && SurvivorCoreInstance == null)
        {
            IsFrozen = Mathf.Clamp01(IsFrozen + (1f / holeFreezingTime));

            if(IsFrozen >= 1)
            {
                HoleFreezingGraphics.enabled = true;
            }
        }
    }

    public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance) { }
    public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance) { }
    #endregion

    #region ISaveable implementation
    public override void OnGameSaving()
    {
        base.OnGameSaving();

        // The key combines a fixed prefix with the transform's save id, so each hole keeps its own
        // freeze level under entry "fr".
        SaveContainer saveContainer = new SaveContainer("fh_" + TransformSaveUtils.GetIdOfTransform(transform)); 
        saveContainer.SetEntry<float>("fr", IsFrozen);

        SaveManager.Instance.UpdateSave(saveContainer);
    }

    public override void OnGameLoaded()
    {
        base.OnGameLoaded();

        SaveContainer saveContainer = SaveManager.Instance.ReadContainer("fh_" + TransformSaveUtils.GetIdOfTransform(transform));

        // With no saved entry, the hole keeps its current freeze level, which starts at frozen.
        if(saveContainer == null)
        {
            return;
        }

        this.IsFrozen = saveContainer.GetEntry<float>("fr");
        // The ice mesh shows only at full freeze, the level at which IsAllowed also refuses.
        this.HoleFreezingGraphics.enabled = IsFrozen >= 1;
    }
    #endregion ISaveable
}
