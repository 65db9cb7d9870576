/*
 * Shows a loading view with a particle effect and its own camera while a load runs, freezing game
 * time and fading the global audio volume out. When loading completes it reverses all of these.
 */
using System.Collections;
using UnityEngine;

public class UILoadingScreen : MonoBehaviour
{
    public Doozy.Engine.UI.UIView uiView;
    public ParticleSystem loadingVFX;
    public Camera loadingCamera;

    /// <summary>
    /// Both fades share one SmoothDamp velocity, so a fade starts with whatever velocity the
    /// stopped fade left behind.
    /// </summary>
    private float fadeVelocity;

    private void Start()
    {
        loadingVFX.Play(true);
        loadingVFX.Pause(true);
        StartCoroutine(FadeInVolume());
    }

    public void OnLoadingStarted()
    {
        uiView.Show(false);
        StopAllCoroutines();
        StartCoroutine(FadeOutVolume());

        // With timeScale at 0, the fades still advance because they use unscaled delta time.
        Time.timeScale = 0;
        Application.targetFrameRate = 120;

        loadingCamera.enabled = true;
        loadingVFX.Play(true);
    }

    public void OnLoadingCompleted()
    {
        Time.timeScale = 1;
        Application.targetFrameRate = -1;

        uiView.Hide(false);
        StopAllCoroutines();
        StartCoroutine(FadeInVolume());

        loadingCamera.enabled = false;
        loadingVFX.Pause(true);
    }

    IEnumerator FadeInVolume()
    {
        while (AudioListener.volume < 0.98f)
        {
            // The loop stops at 0.98 and snaps to 1, since SmoothDamp only approaches its target.
            AudioListener.volume = Mathf.SmoothDamp(AudioListener.volume, 1f, ref fadeVelocity, 0.3f, 3f, Time.unscaledDeltaTime);
            yield return null;
        }
        AudioListener.volume = 1f;
    }

    IEnumerator FadeOutVolume()
    {
        while (AudioListener.volume > 0.01f)
        {
            AudioListener.volume = Mathf.SmoothDamp(AudioListener.volume, 0f, ref fadeVelocity, 0.3f, 3f, Time.unscaledDeltaTime);
            yield return null;
        }
        AudioListener.volume = 0;
    }
}
