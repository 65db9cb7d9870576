/*
 * Turns a dying AI into a harvestable carcass. The AI body is copied and the copy is stripped down
 * to a static mesh. A carcass logic prefab is attached to it, aimed along the AI's facing. The
 * carcass can be given an age in hours if it should not be fresh.
 */
using System;
using Sirenix.OdinInspector;
using EmeraldAI.Utility;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Survivor;
using UnityEngine;

[HideMonoScript]
public class HarvestableCarcassSpawner : MonoBehaviour
{
    #region Variables
    [OnInspectorGUI("DrawTitle", false)]
    [SerializeField]
    public GameObject carcassLogicTemplate;
    [SerializeField]
    public Transform targetCarcassPivot;
    [SerializeField]
    public int nonFreshMaxTime = 24;
    [SerializeField]
    public bool nonFreshAllowRavaged = true;
    #endregion

    #region Methods
    public void OnAIDeath(bool spawnFreshCarcass = true)
    {
        // Thrown objects stuck in the body are detached first, so they stay in the world and are
        // not copied into the clone.
        ThrowableResult[] itemsOnCorpse = gameObject.GetComponentsInChildren<ThrowableResult>();

        foreach(ThrowableResult item in itemsOnCorpse)
        {
            item.transform.SetParent(null);
        }

        GameObject clone = Instantiate(gameObject);
        clone.name = gameObject.name + " carcass";
        clone.transform.position = transform.position;
        clone.transform.rotation = transform.rotation;
        clone.transform.localScale = transform.localScale;

        // Pickables are removed from the original only after the clone has copied them.
        Pickable[] pickables = gameObject.GetComponentsInChildren<Pickable>();

        foreach (Pickable pickable in pickables)
        {
            Destroy(pickable.gameObject);
        }

        // These components are stripped so the clone has no AI, animation, physics or navigation;
        // Destroy takes effect at the end of the frame.
        Destroy(clone.GetComponent<AIAgent>());
        Destroy(clone.GetComponent<Animator>());
        Destroy(clone.GetComponent<HarvestableCarcassSpawner>());
        Destroy(clone.GetComponent<EmeraldAI.EmeraldAISystem>());
        Destroy(clone.GetComponent<EmeraldAI.EmeraldAIEventsManager>());
        Destroy(clone.GetComponent<EmeraldAI.EmeraldAIBehaviors>());
        Destroy(clone.GetComponent<EmeraldAI.Utility.EmeraldAIInitializer>());
        Destroy(clone.GetComponent<EmeraldAI.Utility.EmeraldAIDetection>());
        Destroy(clone.GetComponent<Rigidbody>());
        Destroy(clone.GetComponent<Collider>());
        Destroy(clone.GetComponent<UnityEngine.AI.NavMeshAgent>());

        GameObject carcass = Instantiate(carcassLogicTemplate, clone.transform);

        // With no pivot set, the carcass logic sits at the clone's origin.
        if(targetCarcassPivot == null)
        {
            carcass.transform.localPosition = Vector3.zero;
        }
        else
        {
            carcass.transform.position = targetCarcassPivot.position;
        }

        carcass.transform.LookAt(transform.position + transform.forward);

        HarvestableCarcass harvestableCarcassInstance = carcass.GetComponent<HarvestableCarcass>();
        harvestableCarcassInstance.OnCreate(gameObject.GetComponent<AIAgent>().ParentVolume);

        if (!spawnFreshCarcass)
        {
            // The int Range excludes its upper bound, so with the default 24 this gives 12 to 47
            // hours. Each hour is run through the carcass's hourly update with a null environment.
            int nonFreshTime = UnityEngine.Random.Range(nonFreshMaxTime / 2, nonFreshMaxTime * 2);

            for (int i = 0; i < nonFreshTime; i++)
            {
                harvestableCarcassInstance.OnEnvironmentHourPassed(null);
            }
        }
    }
    #endregion
}
