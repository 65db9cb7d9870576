/*
 * Plays a localized credits sequence as a coroutine. StartCredits shows the outer view and runs
 * CreditsTask, which shows each entry in turn, waits for its duration (cut short by the skip
 * action), then hides it and waits for the fade. The escape action calls StopCredits, which
 * cancels the coroutine. Both the natural end and StopCredits either load the main menu and unload
 * a scene, or only hide the credits view, depending on the flag passed to StartCredits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Credits : MonoBehaviour
{
    /// <summary>
    /// One credits page: a localization key, how many seconds it stays on screen, and the font size
    /// applied to the entry text.
    /// </summary>
    [System.Serializable]
    public class CreditsEntry
    {
        public string textLocaleId;
        public float duration = 5.0f;
        public float fontSize = 64;
    }
    
    private static Credits instance;
    public static Credits Instance
    {
        get
        {
            // Found by a scene search on first access; if no Credits object exists this stays null
            // and the search repeats on every access.
            if(instance == null)
            {
                instance = GameObject.FindObjectOfType<Credits>();
            }
            return instance;
        }
    }

    public List<CreditsEntry> creditPages;

    public float entryViewFadeDuration = 2.0f;
    public Doozy.Engine.UI.UIView creditsView;
    [Space]
    public Doozy.Engine.UI.UIView entryView;
    public Doozy.Engine.UI.UIView entryImage;

    /// <summary>
    /// Handle of the running CreditsTask, null when idle; CreditsTask clears it when it finishes so
    /// StopCredits has nothing to stop.
    /// </summary>
    Coroutine CreditsRoutine { get; set; }
    bool ExitAfterCredits { get; set; }

    private void Update()
    {
        if(Control.ListenActionStart("ui_escape"))
        {
            StopCredits();
        }
    }

    public void StartCredits(bool exitAfter=false)
    {
        creditsView.Show(muteSound: false);
        // Restarting cancels any earlier run so two sequences never write to the same entry view.
        if(CreditsRoutine != null)
        {
            StopCoroutine(CreditsRoutine);
            CreditsRoutine = null;
        }
        CreditsRoutine = StartCoroutine(CreditsTask());
        // The flag is read only after the task's later waits, so setting it after StartCoroutine
        // still takes effect for this run.
        ExitAfterCredits = exitAfter;
    }

    public void StopCredits()
    {
        if (CreditsRoutine != null)
        {
            StopCoroutine(CreditsRoutine);
            CreditsRoutine = null;
        }

        // Escape ends the credits the same way as reaching the last page.
        if (ExitAfterCredits)
        {
            MelleLio.Engine.Scenes.SceneManager.Instance.LoadScene(MelleLio.Engine.Scenes.SceneManager.Instance.SceneMainMenuHandle);
            MelleLio.Engine.Scenes.SceneManager.Instance.UnloadScene("_Base_Island_Overhauled");
        }
        else
        {
            creditsView.Hide(true);
        }
    }
    
    public IEnumerator CreditsTask()
    {
        foreach(CreditsEntry entry in creditPages)
        {
            var text = entryView.GetComponent<TMPro.TextMeshProUGUI>();
            text.text = MelleLio.Engine.Localization.LocalizationManager.GetString(entry.textLocaleId);
            text.fontSize = entry.fontSize;
            entryView.Show();
            
            // Keys containing "memory" also show the image view, and the text is prefixed with
            // line breaks so it is pushed further down the view.
            if(entry.textLocaleId.Contains("memory"))
            {
                entryImage.Show();
                text.text = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n" + MelleLio.Engine.Localization.LocalizationManager.GetString(entry.textLocaleId);
            }

            // A real-time wait is unaffected by Time.timeScale, while the duration loop below adds
            // the scaled Time.deltaTime.
            yield return new WaitForSecondsRealtime(0.5f);

            float entryElapsed = 0.0f;
            while(entryElapsed < entry.duration)
            {
                // Counting frame by frame lets the skip check run each frame; for example, a 5
                // second page at 60 fps takes about 300 passes. Skip leaves only this page's loop,
                // so the hide and fade below still run.
                yield return new WaitForEndOfFrame();
                entryElapsed += Time.deltaTime;

                if(Control.ListenActionStart("ui_skip"))
                {
                    break;
                }
            }

            entryView.Hide();
            entryImage.Hide();
            // Both views are hidden even when the image was not shown, then the task waits
            // entryViewFadeDuration real seconds before the next page.
            yield return new WaitForSecondsRealtime(entryViewFadeDuration);
        }
        yield return new WaitForSecondsRealtime(0.5f);
        // Cleared before the exit handling so a later StopCredits does not try to stop a finished
        // coroutine.
        CreditsRoutine = null;

        if (ExitAfterCredits)
        {
            MelleLio.Engine.Scenes.SceneManager.Instance.LoadScene(MelleLio.Engine.Scenes.SceneManager.Instance.SceneMainMenuHandle);
            MelleLio.Engine.Scenes.SceneManager.Instance.UnloadScene("_Base_Island_Overhauled");
        }
        else
        {
            creditsView.Hide();
        }
        yield break;
    }
}
