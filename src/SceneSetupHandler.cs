using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Makes this object's scene active each time it is enabled, so objects created afterward are
/// placed in it.
/// </summary>
public class SceneSetupHandler : MonoBehaviour
{
    private void OnEnable()
    {
        // Allow the scene to be the active one.
        SceneManager.SetActiveScene(gameObject.scene);
    }
}
