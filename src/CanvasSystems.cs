using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Easly manage your canvas array in Unity. call Show() or Hide() on each element, or show/hide your entire canvas array.
/// </summary>
public class CanvasSystem : MonoBehaviour
{

    /// <summary>
    /// Every method indexes this array directly, so each canvas index passed in must be within its
    /// bounds.
    /// </summary>
    public MG_Canvas[] Canvases;
    public int StartupCanvas;
    public bool Debugging;

    public bool isMenu = false;

    void Start()
    {
        // StartupCanvas is an index into Canvases and goes through the HideOthers rules like any
        // other Show call.
        Show(StartupCanvas);
    }

    void Update()
    {
        TryDebugMode();
    }

    /// <summary>
    /// Hides all canvas elements in the Canvases array.
    /// </summary>
    public void HideAll()
    {
        for (int i = 0; i < Canvases.Length; i++)
        {
            Canvases[i].Canvas.enabled = false;
            // Enabled is set alongside Canvas.enabled everywhere, so the two stay in step.
            Canvases[i].Enabled = false;
        }
    }

    /// <summary>
    /// Hides all canvas elements in the Canvases array except the elements passed in Exceptions array.
    /// </summary>
    /// <param name="Exceptions">Canvas elements which are excepted from hiding.</param>
    public void HideAll(int[] Exceptions)
    {
        for (int i = 0; i < Canvases.Length; i++)
        {
            Canvases[i].Canvas.enabled = false;
            Canvases[i].Enabled = false;

            // A listed canvas is disabled first and then re-enabled. Indices outside the array
            // never match and are ignored. Exceptions must not be null.
            foreach (int exceptionIndex in Exceptions)
                if (i == exceptionIndex)
                {
                    Canvases[i].Canvas.enabled = true;
                    Canvases[i].Enabled = true;
                }
        }
    }

    /// <summary>
    /// Shows a specific canvas element in the Canvases array by its index.
    /// </summary>
    /// <param name="canvasIndex">Index of the canvas.</param>
    public void Show(int canvasIndex)
    {
        //hide others if you want
        if (Canvases[canvasIndex].HideOthers)
        {
            // This runs before the target is enabled, so the target ends up visible whether or not
            // it is listed in HideExceptions.
            HideAll(Canvases[canvasIndex].HideExceptions);
            //NOTE: If a change is not taking place or if nothing seems to be happening and you are trying to Show(myCanvasIndex) -
            //Make sure that you remove the canvas you are trying to show from the HideExceptions list.

        }
        //show
        Canvases[canvasIndex].Canvas.enabled = true;
        Canvases[canvasIndex].Enabled = true;
    }

    /// <summary>
    /// Shows a specific canvas element in the Canvases array by its index and hides all the other elements in the array.
    /// </summary>
    /// <param name="canvasIndex">Index of the canvas.</param>
    /// <param name="ignoreExceptions"> replaced by hideOthers bool</param>
    public void Show(int canvasIndex, bool ignoreExceptions)
    {
        // Hides every canvas regardless of its HideOthers and HideExceptions settings, then shows
        // only the target.
        HideAll();
        Canvases[canvasIndex].Canvas.enabled = true;
        Canvases[canvasIndex].Enabled = true;
    }

    /// <summary>
    /// Hides a specific canvas elements in the Canvases array by its index.
    /// </summary>
    /// <param name="canvasIndex">Index of the canvas.</param>
    public void Hide(int canvasIndex)
    {
        Canvases[canvasIndex].Canvas.enabled = false;
        Canvases[canvasIndex].Enabled = false;
    }

    private void TryDebugMode()
    {
        // Debuging mode, check for inputs and show corresponding canvas
        if (Debugging)
        {
            for (int i = 0; i < Canvases.Length; i++)
            {
                // GetKeyUp is true only on the release frame, so holding a key does not re-show
                // the canvas every frame.
                if (Input.GetKeyUp(Canvases[i].ToggleKey))
                {
                    // This only ever shows the canvas. Pressing its key again does not hide it.
                    this.Show(i);
                }
            }
        }
    }
}

/// <summary>
/// Holds a refference to the unity Canvas class and simple bool and key for switching on and off in debug mode
/// </summary>
[Serializable]
public class MG_Canvas
{
    public bool HideOthers;
    /// <summary>
    /// Indices into the owning CanvasSystem's Canvases that stay visible when this canvas is shown
    /// with HideOthers set.
    /// </summary>
    public int[] HideExceptions;



    public Canvas Canvas;
    
    /// <summary>
    /// Set at runtime by CanvasSystem, so it is kept out of the inspector.
    /// </summary>
    [HideInInspector]
    public bool Enabled;
    public KeyCode ToggleKey;
    public bool FreezeCamera;
}
