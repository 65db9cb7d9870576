/*
 * Pairs a Canvas with a boolean flag captured when the pair is built.
 */
using UnityEngine;

public class CanvasCache
{
    public Canvas canvas;
    public bool state;

    public CanvasCache(Canvas c, bool s)
    {
        canvas = c;
        state = s;
    }
}
