/*
 * Resets the shared engine, adds OnDisableFade to a new UIView, and runs 4.8 seconds and then one
 * more, bracketing the five-second hide.
 */
using Doozy.Engine.UI;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class FadeTests
{
    [Fact]
    public void OnDisableFadeHidesItsViewAfterFiveSeconds()
    {
        EngineHost.Reset();
        var view = new GameObject("Fade").AddComponent<UIView>();
        view.gameObject.AddComponent<OnDisableFade>();

        EngineHost.Run(4.8f);
        Assert.True(view.IsVisible);

        EngineHost.Run(1f);
        Assert.False(view.IsVisible);
    }
}
