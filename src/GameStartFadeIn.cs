/*
 * After a scaled 0.1 second wait from Start, hides this object's UIView and disables its
 * GraphicRaycaster so the overlay no longer takes UI raycasts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameStartFadeIn : MonoBehaviour
{
    private void Start()
    {
        StartCoroutine(WaitFade());
    }
    private IEnumerator WaitFade()
    {
        yield return new WaitForSeconds(0.1f);
        GetComponent<Doozy.Engine.UI.UIView>().Hide(false);
        GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = false;
    }
}
