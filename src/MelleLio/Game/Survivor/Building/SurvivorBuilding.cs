/*
 * Lets the survivor place a building from a recipe. Build spawns a preview copy with its colliders
 * off, Update moves and tints it each frame from a camera-centre ray, and Place or Cancel end the
 * session. While a preview exists, player interaction is disabled and a "builder" handheld
 * override is active unless a "woodlog" override already holds; both are undone at the end. Build
 * must set PreviewObject, CurrentBuildingRecipe and ResultObject together before Update reads
 * them. NotifyNewBlueprints announces recipes unlocked by a newly gained blueprint item.
 */
using Doozy.Engine;
using Doozy.Engine.UI;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Interaction;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Game.Survivor.Building
{
    [RequireComponent (typeof(SurvivorEquipment))]
    public class SurvivorBuilding : MonoBehaviour
    {
        [SerializeField]
        public BuildingBundle buildingsDatabase = null;
        [SerializeField]
        private Sprite newBlueprintSprite = null;
        [SerializeField]
        private string newBlueprintLocaleId = "New Blueprint Available";
        public bool logJournalReveal { get; set; } = true;
        /// <summary>
        /// Names of recipes announced by NotifyNewBlueprints; a recipe is added again each time it
        /// matches.
        /// </summary>
        public List<string> NewBuildsPings = new List<string>();

        [Title("Placement Settings", titleAlignment: TitleAlignments.Left, bold: true, horizontalLine: true)]
        [SerializeField]
        public LayerMask buildingObstacleMask;
        /// <summary>
        /// Obstacle mask used instead of buildingObstacleMask for recipes placed on water.
        /// </summary>
        public LayerMask buildingObstacleWaterMask;
        [SerializeField]
        public LayerMask buildingPlacementMask;
        /// <summary>
        /// Surface mask for water recipes, used by both placement raycasts.
        /// </summary>
        [SerializeField]
        public LayerMask buildingPlacenemtWaterMask;
        /// <summary>
        /// Reach of the placement and obstacle rays from the camera, and how far ahead the preview
        /// floats when nothing is hit.
        /// </summary>
        [SerializeField]
        public float buildingPlacementDistance = 0f;
        /// <summary>
        /// Steepest surface slope, in degrees away from straight up, that still allows placement.
        /// </summary>
        [SerializeField, OnInspectorGUI("DrawFooter", true, AppendMethodName = "DrawFooter")]
        public float buildingPlacementAngle;
        /// <summary>
        /// Yaw in degrees added to the preview; the scroll axis changes it and Build resets it to
        /// 0.
        /// </summary>
        public float BuildingRotation { get; set; }

        [Title("Material Settings", titleAlignment: TitleAlignments.Left, bold: true, horizontalLine: true)]
        [SerializeField]
        public Color validTint = Color.blue;
        [SerializeField]
        public Color invalidTint = Color.red;
        [SerializeField]
        public float buildingPlacementRotationSpeed = 10f;

        public SurvivorEquipment SurvivorEquipmentInstance { get; set;}
        public SurvivorInteraction SurvivorInteractionInstance { get; set; }
        public SurvivorCore SurvivorCoreInstance { get; set; }

        public BuildingRecipe CurrentBuildingRecipe { get; set; }
        public MeshRenderer[] CurrendBuildingRenderers { get; set; }
        public GameObject PreviewObject { get; set; }
        public GameObject ResultObject { get; set; }
        /// <summary>
        /// True for 0.5 s after Build, during which Place does nothing.
        /// </summary>
        public bool PlacingCooldown { get; set; }

        public string NewBlueprintLocaleId { get => newBlueprintLocaleId; set => newBlueprintLocaleId = value; }

        private void OnEnable()
        {
            // Only references not already set are filled, so ones assigned beforehand are kept.
            if (!SurvivorEquipmentInstance)
            {
                SurvivorEquipmentInstance = GetComponent<SurvivorEquipment>();
            }

            if (!SurvivorInteractionInstance)
            {
                SurvivorInteractionInstance = GetComponent<SurvivorInteraction>();
            }

            if (!SurvivorCoreInstance)
            {
                SurvivorCoreInstance = GetComponent<SurvivorCore>();
            }
        }

        private void Update()
        {
            // Nothing to update outside a building session.
            if (PreviewObject == null) { return; }

            Ray ray = SurvivorCoreInstance.CameraInstance.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
            // Point straight ahead at full reach; a downward ray from here finds ground when the
            // forward ray misses it.
            Vector3 fallbackPosition = ray.origin + ray.direction * buildingPlacementDistance;

            bool canPlace = true;
            float placementRadius = CurrentBuildingRecipe.PlacementCheckingRadius;
            RaycastHit hit;

            // Case 1: an obstacle within reach blocks placement, and the preview sits at the
            // obstacle's hit point.
            if (Physics.Raycast(ray, out hit, buildingPlacementDistance, CurrentBuildingRecipe.PlacementOnWater ? buildingObstacleWaterMask : buildingObstacleMask))
            {
                canPlace = false;
                Debug.Log(hit.collider.gameObject.name);
                PreviewObject.transform.position = hit.point;
                PreviewObject.transform.rotation = Quaternion.Euler(Vector3.up * BuildingRotation);
            }

            else if (Physics.Raycast(ray, out hit, buildingPlacementDistance, CurrentBuildingRecipe.PlacementOnWater ? buildingPlacenemtWaterMask : buildingPlacementMask) || Physics.Raycast(fallbackPosition, Vector3.down, out hit, 15f, CurrentBuildingRecipe.PlacementOnWater ? buildingPlacenemtWaterMask : buildingPlacementMask))
            {
                // Case 2: a placement surface was hit, either by the forward ray or by the 15-unit
                // downward ray from the fallback point. The preview is placed there and tilted to
                // the surface normal.
                PreviewObject.transform.position = hit.point;
                PreviewObject.transform.rotation = Quaternion.Euler(hit.normal + Vector3.up * BuildingRotation);
                PreviewObject.transform.rotation = Quaternion.FromToRotation(transform.up, hit.normal) * PreviewObject.transform.rotation;

                // E.g. with a 30 degree limit, a surface whose normal leans 40 degrees from up is
                // refused and the preview is set upright.
                if (Vector3.Angle(Vector3.up, hit.normal) > buildingPlacementAngle)
                {
                    PreviewObject.transform.rotation = Quaternion.identity;
                    canPlace = false;
                }

                // Any obstacle collider within the recipe's radius of the hit point also refuses
                // placement; trigger colliders are ignored.
                if (Physics.CheckSphere(hit.point, placementRadius, CurrentBuildingRecipe.PlacementOnWater ? buildingObstacleWaterMask : buildingObstacleMask, QueryTriggerInteraction.Ignore))
                {
                    canPlace = false;
                }
            }
            else
            {
                // Case 3: nothing was hit, so the preview floats in front of the camera with only
                // its yaw applied, and it cannot be placed.
                canPlace = false;
                Transform camTra = SurvivorCoreInstance.CameraInstance.transform;
                PreviewObject.transform.position = camTra.position + camTra.forward * buildingPlacementDistance;
                PreviewObject.transform.rotation = Quaternion.Euler((Vector3.zero) + Vector3.up * BuildingRotation);
            }

            foreach (MeshRenderer render in CurrendBuildingRenderers)
            {
                // Renderer.material gives each renderer its own material instance, so the tint
                // does not change the shared asset.
                render.material.SetColor("_Color", canPlace ? validTint : invalidTint);
            }
            // Place runs only on a frame where the placement was judged valid; Cancel is allowed
            // at any time.
            if (Control.ListenActionEnd("interaction_item_action_1") && canPlace) { Place(); }
            if (Control.ListenActionEnd("interaction_item_action_2")) { Cancel(); }

            float mouseScrollY = Control.ListenAxis("interaction_scroll");
            // Scaled by frame time, e.g. scroll 1 with speed 10 at 0.02 s per frame adds 0.2
            // degrees.
            BuildingRotation += mouseScrollY * buildingPlacementRotationSpeed * Time.deltaTime;
        }

        public bool BlueprintsAvailableFor(BuildingRecipe building)
        {
            // Only the blueprint item is checked here, not the required materials.
            if (building.RequiresBlueprint)
            {
                if (!SurvivorEquipmentInstance.ContainsItem(building.RequiredBlueprint))
                {
                    return false;
                }
            }

            return true;
        }

        public void Build(BuildingRecipe building)
        {
            // Only one session runs at a time; a second Build while a preview exists is refused.
            if (PreviewObject != null)
            {
                Debug.LogWarning("Trying to build while already building something. This shouldn't happen");
                return;
            }

            if (!BlueprintsAvailableFor(building))
            {
                Debug.LogWarning("Trying to build something that we can't build. This shouldn't happen");                
                return;
            }

            GameEventMessage.SendEvent("UIGlobals_OnShowBuildingUI");
            // Place instantiates ResultObject at the preview's final position and rotation.
            ResultObject = building.ResultBuildingPreview;
            PreviewObject = Instantiate(building.ResultBuildingPreview);
            CurrentBuildingRecipe = building;

            // Disabled colliders are ignored by physics queries, so the raycasts and sphere check
            // in Update cannot hit the preview itself.
            Collider[] colliders = PreviewObject.GetComponentsInChildren<Collider>();
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = false;
            }

            Buildable buildable = PreviewObject.GetComponentInChildren<Buildable>();
            if (buildable != null)
            {
                buildable.enabled = false;
            }    

            CurrendBuildingRenderers = PreviewObject.GetComponentsInChildren<MeshRenderer>();
            SurvivorInteractionInstance.enabled = false;
            // An active "woodlog" override is kept rather than replaced; Place later resets only a
            // "builder" override.
            if (SurvivorEquipmentInstance.HandheldOverridedLockId != "woodlog")
            {
                SurvivorEquipmentInstance.HandheldOverrideStart("builder");
            }
            BuildingRotation = 0;
            // Starts the 0.5 s window in which Place refuses to act.
            StartCoroutine(PlacementCooldownRoutine());
        }

        public void NotifyNewBlueprints(int currentLevel = -1, EquipmentItem blueprintItem = null)
        {
            // Announces each recipe whose required blueprint is the given item; currentLevel plays
            // no part here, and with no item nothing matches.
            foreach (BuildingRecipe recipe in buildingsDatabase.Builds)
            {
                bool isMatch = false;

                if (blueprintItem != null)
                {
                    if (recipe.RequiresBlueprint && recipe.RequiredBlueprint == blueprintItem) { isMatch = true; }
                }

                if (isMatch)
                {
                    string recipeTitle = Engine.Localization.LocalizationManager.GetString(NewBlueprintLocaleId);
                    string recipeDescription = Engine.Localization.LocalizationManager.GetString(recipe.BuildNameStringId); 
                    // The HUD popup is optional, but the name is recorded in NewBuildsPings either
                    // way.
                    if (logJournalReveal) { UIHUDNotificationBig.Instance.AddNotification(recipeDescription, recipeTitle, newBlueprintSprite, default(Color)); }
                    NewBuildsPings.Add(recipe.name);
                }
            }
        }

        IEnumerator PlacementCooldownRoutine()
        {
            PlacingCooldown = true;
            yield return new WaitForSeconds(0.5f);
            PlacingCooldown = false;
        }

        private void Place()
        {
            if (PlacingCooldown) { return; }
            // Only the override that Build set is reset, so a "woodlog" override stays in place.
            if (SurvivorEquipmentInstance.HandheldOverridedLockId == "builder")
            {
                SurvivorEquipmentInstance.HandheldOverrideReset();
            }
            GameEventMessage.SendEvent("UIGlobals_OnHideBuildingUI");
            GameObject buildObject = Instantiate(ResultObject);
            buildObject.transform.position = PreviewObject.transform.position;
            buildObject.transform.rotation = PreviewObject.transform.rotation;

            InteractionEntity interactionEntity = buildObject.GetComponentInChildren<InteractionEntity>();
            // The placed copy is made interactable.
            if (interactionEntity != null) { interactionEntity.IsInteractable = true; }

            Destroy(PreviewObject.gameObject);
            SurvivorInteractionInstance.enabled = true;

            // Read before the recipe reference is cleared below.
            QuestManager.Instance.OnObjectiveCustomTriggerTracked(CurrentBuildingRecipe.OnPlaceQuestTrigger);

            PreviewObject = null;
            CurrentBuildingRecipe = null;
            ResultObject = null;
        }

        private void Cancel()
        {
            // Unlike Place, this resets the handheld override whatever its id.
            SurvivorEquipmentInstance.HandheldOverrideReset();
            GameEventMessage.SendEvent("UIGlobals_OnHideBuildingUI");
            Destroy(PreviewObject.gameObject);
            SurvivorInteractionInstance.enabled = true;
            PreviewObject = null;
            CurrentBuildingRecipe = null;
        }
    }
}
