using UnityEngine;

namespace MelleLio.Game.Mechanics
{
    [RequireComponent(typeof(Collider))]
    public class HallucinationsActor : MonoBehaviour
    {
        // A hallucination does not stand being struck: it vanishes.
        public void OnHit()
        {
            gameObject.SetActive(false);
        }
    }
}
