/*
 * Gives global access to the UIView on the scene's FadeCanvas object, found and cached on first
 * access; it returns null when none exists and searches again on the next access.
 */
using UnityEngine;

public class FadeCanvas : MonoBehaviour
{
    static Doozy.Engine.UI.UIView instance;
    public static Doozy.Engine.UI.UIView Instance
    {
        get
        {
            if (instance == null)
            {
                var obj = GameObject.FindObjectOfType<FadeCanvas>();
                if (obj != null)
                {
                    instance = obj.GetComponent<Doozy.Engine.UI.UIView>();
                }
            }
            return instance;
        }
    }
}
