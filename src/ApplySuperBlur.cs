/*
 * Puts the blurred render texture of the first SuperBlur in the scene on this object's RawImage,
 * and does nothing if there is none.
 */
using SuperBlur;
using UnityEngine;
using UnityEngine.UI;

public class ApplySuperBlur : MonoBehaviour
{
    private void Start()
    {
        SetupBlur();
    }

    public void SetupBlur()
    {
        SuperBlur.SuperBlur blur = FindObjectOfType<SuperBlur.SuperBlur>();
        if (blur == null)
        {
            return;
        }
        GetComponent<RawImage>().texture = blur.RtBlurred;
    }
}
